/*
 * Stores a colour as hue, saturation, brightness and alpha floats, with hue kept as a fraction of
 * a full turn, and converts to and from Unity's Color. FromColor and ToColor do the conversions.
 * The Color constructor and SetColor copy a FromColor result into the fields, and Lerp blends two
 * values while keeping hue sensible when an end is black or grey.
 */
using System;
using UnityEngine;

//Simple Color Helper Class to convert Color to HSB and HSV. 
//Cross Conversion
[System.Serializable]
public class HSBColor
{
      public float h;
      public float s;
      public float b;
      public float a;

      public HSBColor(float h, float s, float b, float a)
      {
            this.h = h;
            this.s = s;
            this.b = b;
            this.a = a;
      }
      public HSBColor(float h, float s, float b)
      {
            this.h = h;
            this.s = s;
            this.b = b;
            // Alpha defaults to fully opaque.
            this.a = 1f;
      }
      public HSBColor(Color col)
      {
            HSBColor temp = FromColor(col);
            h = temp.h;
            s = temp.s;
            b = temp.b;
            a = temp.a;
      }
      public static HSBColor FromColor(Color color)
      {
            HSBColor ret = new HSBColor(0f, 0f, 0f, color.a);

            float r = color.r;
            float g = color.g;
            float bl = color.b;

            float max = Mathf.Max(r, Mathf.Max(g, bl));

            // Black (max 0) returns hue, saturation and brightness of 0 with the input alpha,
            // which also avoids dividing by max below.
            if (max <= 0)
            {
                  return ret;
            }

            float min = Mathf.Min(r, Mathf.Min(g, bl));
            float dif = max - min;

            // Hue is computed from whichever channel is largest. Red (1,0,0) takes the last branch
            // and gets h 0. Green (0,1,0) gives (0-0)/1*60+120 = 120 degrees. For (1,0,0.5), red
            // is largest and blue is above green, giving -0.5*60+360 = 330 degrees.
            if (max > min)
            {
                  if (g == max)
                  {
                        ret.h = (bl - r) / dif * 60f + 120f;
                  }
                  else if (bl == max)
                  {
                        ret.h = (r - g) / dif * 60f + 240f;
                  }
                  else if (bl > g)
                  {
                        ret.h = (g - bl) / dif * 60f + 360f;
                  }
                  else
                  {
                        ret.h = (g - bl) / dif * 60f;
                  }
                  if (ret.h < 0)
                  {
                        ret.h = ret.h + 360f;
                  }
            }
            else
            {
                  // Grey, where max equals min, has no hue and is stored as 0.
                  ret.h = 0;
            }

            // Degrees become a fraction of a turn, so 120 degrees is stored as 1/3.
            ret.h *= 1f / 360f;
            // Saturation is the spread relative to the largest channel; for example, (0.8,0.4,0.4)
            // gives 0.4/0.8 = 0.5, with brightness 0.8.
            ret.s = (dif / max) * 1f;
            ret.b = max;

            return ret;
      }

      public static Color ToColor(HSBColor hsbColor)
      {
            float r = hsbColor.b;
            float g = hsbColor.b;
            float b = hsbColor.b;
            // Zero saturation leaves all three channels equal to brightness, which is a grey.
            if (hsbColor.s != 0)
            {
                  // The top channel is b and the bottom channel is b minus b*s; the hue's
                  // 60-degree sector picks which channel is top, which is bottom and which ramps
                  // between them. For h 0.5, s 1, b 1: h is 180 degrees and min is 0, so the h <
                  // 240 branch gives r 0, g -(180-240)*1/60 = 1 and b 1, which is cyan.
                  float max = hsbColor.b;
                  float dif = hsbColor.b * hsbColor.s;
                  float min = hsbColor.b - dif;

                  float h = hsbColor.h * 360f;

                  if (h < 60f)
                  {
                        r = max;
                        g = h * dif / 60f + min;
                        b = min;
                  }
                  else if (h < 120f)
                  {
                        r = -(h - 120f) * dif / 60f + min;
                        g = max;
                        b = min;
                  }
                  else if (h < 180f)
                  {
                        r = min;
                        g = max;
                        b = (h - 120f) * dif / 60f + min;
                  }
                  else if (h < 240f)
                  {
                        r = min;
                        g = -(h - 240f) * dif / 60f + min;
                        b = max;
                  }
                  else if (h < 300f)
                  {
                        r = (h - 240f) * dif / 60f + min;
                        g = min;
                        b = max;
                  }
                  else if (h <= 360f)
                  {
                        r = max;
                        g = min;
                        b = -(h - 360f) * dif / 60 + min;
                  }
                  else
                  {
                        // A hue above 360 degrees, meaning h above 1, gives black.
                        r = 0;
                        g = 0;
                        b = 0;
                  }
            }

            // The colour channels are clamped to 0..1; alpha is passed through unclamped.
            return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsbColor.a);
      }

      public Color ToColor()
      {
            return ToColor(this);
      }

      public void SetColor(Color col)
      {
            HSBColor temp = FromColor(col);
            h = temp.h;
            s = temp.s;
            b = temp.b;
            a = temp.a;
      }
      public override string ToString()
      {
            return "H:" + h + " S:" + s + " B:" + b;
      }

      /// <summary>
      /// Blends two colours. Brightness and alpha always lerp linearly, while hue and saturation
      /// depend on whether an end is black or grey.
      /// </summary>
      public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
      {
            float h, s;

            //check special case were a or b is almost grayscale.
            if (a.b == 0)
            {
                  //a is almost black
                  h = b.h;
                  s = b.s;
            }
            else if (b.b == 0)
            {
                  //b is almost black
                  h = a.h;
                  s = a.s;
            }
            else
            {
                  if (a.s == 0)
                  {
                        //a is almost white
                        h = b.h;
                  }
                  else if (b.s == 0)
                  {
                        //b is almost white
                        h = a.h;
                  }
                  else
                  {
                        // Case where a and b are normal, normal color.
                        float angle = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);
                        // Mathf.LerpAngle takes the shorter way round. For h 0.9 and 0.1 at t 0.5,
                        // it blends 324 and 36 degrees to 360 rather than 180; the loops keep the
                        // angle within 0..360, so the result is h 1.0.
                        while (angle < 0f)
                              angle += 360f;
                        while (angle > 360f)
                              angle -= 360f;
                        h = angle / 360.0f;
                  }
                  // When one end is grey, its hue is ignored but saturation still lerps; for
                  // example, s 0 to s 1 at t 0.25 gives 0.25.
                  s = Mathf.Lerp(a.s, b.s, t);
            }
            return new HSBColor(h, s, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
      }
}
