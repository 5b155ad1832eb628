/*
 * Advances a 0-to-1 time of day every frame. It uses this to rotate the sun, scroll the sky dome
 * texture, and fade the sun light and sun UI image. Update calls UpdateSun, which sets the
 * rotation, intensity and image fill and then calls UpdateSunColor to tint the image near dawn and
 * dusk. The time is stored in PlayerPrefs under "Time" when the app pauses and read back in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayNightCycle : MonoBehaviour
{
    public MeshRenderer m_RendererSkyDome;

    public Light sunLight;
    
    public Transform trSun;
    public Image sunImage;
    public Color colSunSet;
    public Color colSunRise;

    /// <summary>
    /// Wraps from 1 back to 0; the sun is lit only between 0.26 and 0.74.
    /// </summary>
    [Range(0f, 1f)]
    public float currentTimeOfDay;

    private float sunInitialIntensity;
    private Color sunColor;

    /// <summary>
    /// Real seconds per full cycle; the default of 86400 makes a game day last a real day.
    /// </summary>
    public float secondsInFullDay = 86400f;
    private float timeMultiplier = 1f;
    private Vector2 offset = Vector2.zero;
    private Vector3 localRot = Vector3.zero;

    void Start()
    {
        currentTimeOfDay = PlayerPrefs.GetFloat("Time", 0.5f);

        sunInitialIntensity = sunLight.intensity;
        // A random yaw sets a different direction for the sun's path each session.
        localRot.y = Random.Range(0f, 360f);
        trSun.transform.localEulerAngles = localRot;
        sunColor = sunImage.color;
    }

    void Update()
    {
        UpdateSun();

        currentTimeOfDay += (Time.deltaTime / secondsInFullDay) * timeMultiplier;
        if (currentTimeOfDay >= 1)
        {
            currentTimeOfDay = 0;
        }

        offset.x = currentTimeOfDay + 0.5f;
        // Changes the shared material, so every renderer using it scrolls too.
        m_RendererSkyDome.sharedMaterial.mainTextureOffset = offset;
    }

    void UpdateSun()
    {
        // For example, 0.25 gives 180 degrees and 0.5 gives 270.
        localRot.x = currentTimeOfDay * 360f + 90;
        trSun.transform.localEulerAngles = localRot;

        float currentIntensityMultiplier = 1;

        // Dark outside 0.26 to 0.74, with 0.02-wide fades at each end: at 0.27 the multiplier is
        // (0.27 - 0.26) * 50 = 0.5.
        if (currentTimeOfDay <= 0.26f || currentTimeOfDay >= 0.74f)
        {
            currentIntensityMultiplier = 0;
        }
        else if (currentTimeOfDay <= 0.28f)
        {
            currentIntensityMultiplier = Mathf.Clamp01((currentTimeOfDay - 0.26f) * 50f);

            // The image fills from the left while rising and from the right while setting.
            sunImage.fillOrigin = (int)Image.OriginHorizontal.Left;
        }
        else if (currentTimeOfDay >= 0.72)
        {
            currentIntensityMultiplier = Mathf.Clamp01(1f - (currentTimeOfDay - 0.72f) * 50f);

            sunImage.fillOrigin = (int)Image.OriginHorizontal.Right;
        }

        sunLight.intensity = sunInitialIntensity * currentIntensityMultiplier;
        sunImage.fillAmount = currentIntensityMultiplier;

        UpdateSunColor();
    }

    void UpdateSunColor()
    {
        float baseColorRatio = 1f;
        Color newCol = sunColor;

        HSBColor sunHsbColor = new HSBColor(newCol);
        HSBColor lerpHsbColor = new HSBColor(Color.white);

        if (currentTimeOfDay <= 0.31f)
        {
            // The ratio is 1 at or before 0.26 and falls to 0 at 0.31, for example 0.5 at 0.285.
            // Hue and brightness are always averaged with the sunrise colour; only saturation
            // follows the ratio.
            baseColorRatio = Mathf.Clamp01(1f - (currentTimeOfDay - 0.26f) * 20f);

            lerpHsbColor.SetColor(colSunRise);
            sunHsbColor.h = (sunHsbColor.h + lerpHsbColor.h) / 2f;
            sunHsbColor.b = (sunHsbColor.b + lerpHsbColor.b) / 2f;
            sunHsbColor.s = Mathf.Max(sunHsbColor.s, lerpHsbColor.s * baseColorRatio);

            newCol = sunHsbColor.ToColor();
        }
        else if (currentTimeOfDay >= 0.68)
        {
            // Mirrors the dawn case: 0 at 0.68, rising to 1 at 0.73.
            baseColorRatio = Mathf.Clamp01((currentTimeOfDay - 0.68f) * 20f);

            lerpHsbColor.SetColor(colSunSet);
            sunHsbColor.h = (sunHsbColor.h + lerpHsbColor.h) / 2f;
            sunHsbColor.b = (sunHsbColor.b + lerpHsbColor.b) / 2f;
            sunHsbColor.s = Mathf.Max(sunHsbColor.s, lerpHsbColor.s * baseColorRatio);

            newCol = sunHsbColor.ToColor();
        }

        sunImage.color = newCol;
    }

    void OnApplicationPause(bool isPaused)
    {
        // Saved only on pause, so a later Start resumes from the last paused time.
        if (isPaused)
            PlayerPrefs.SetFloat("Time", currentTimeOfDay);
    }
}
