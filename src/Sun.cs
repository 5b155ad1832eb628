/*
 * Turns the light about its x axis at speed degrees per second for a day-night cycle. It fades the
 * light out while the angle is between 270 and 359 and back to its starting intensity otherwise.
 */
using UnityEngine;

public class Sun : MonoBehaviour
{
    public float speed = 1;
    private float xRotation = 90f;
    private Light m_Light;
    private float intensity;

    void Start()
    {
        m_Light = GetComponent<Light>();
        intensity = m_Light.intensity;
    }

    void Update()
    {
        xRotation += Time.deltaTime * speed;
        if (xRotation > 360)
        {
            xRotation = 0;
        }

        transform.eulerAngles = new Vector3(xRotation, 0, 0);

        EnableLight();
    }

    void EnableLight()
    {
        if ((transform.eulerAngles.x >= (270)) && (transform.eulerAngles.x <= 359)) 
        {
            if (m_Light.intensity > 0)
            {
                // The step is a share of the starting intensity, so a full fade takes 7 / speed
                // seconds, which is 7 seconds at speed 1.
                m_Light.intensity -= intensity * speed / 7 * Time.deltaTime;
            }
            else
            {
                m_Light.intensity = 0;
            }
        }
        else
        {
            if (m_Light.intensity < intensity)
            {
                m_Light.intensity += intensity * speed / 7 * Time.deltaTime;
            }
            else
            {
                m_Light.intensity = intensity;
            }
        }
    }

    /// <summary>
    /// Returns the current intensity as a fraction of the starting one.
    /// </summary>
    public float GetBrightness()
    {
        if (m_Light.intensity == 0)
            return 0f;

        return m_Light.intensity / intensity;
    }
}
