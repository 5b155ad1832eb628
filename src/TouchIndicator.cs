/*
 * Attached to Touch Indicator
 */

using UnityEngine;
using UnityEngine.UI;

public class TouchIndicator : MonoBehaviour
{
    public Image img_Circle;
    private float durationTime; // store the duration to fill the circle
    private float currentTime; // used for countdown of filling process

    private Image m_Image;

    private void Start()
    {
        m_Image = GetComponent<Image>();
    }

    /*
     * Wait until shooting
     */
    private void Update()
    {
        if (!m_Image.enabled)
            return;

        if (currentTime >= 0)
        {
            img_Circle.fillAmount = (durationTime - currentTime) / durationTime;
            currentTime -= Time.deltaTime;
        }

        else
        {
            img_Circle.fillAmount = 1;
            Invoke("StopFilling", 2 * Time.fixedDeltaTime);
        }
    }

    /*
     * Call when start a new process of filling the circle indicator
     */
    public void StartFill (float delay, float duration)
    {
        if (m_Image.enabled)
            return;

        durationTime = duration;
        Invoke("StartFilling", delay);
    }

    /*
     * Sub-method for StartFill (wait for delay)
     */
    private void StartFilling ()
    {
        img_Circle.fillAmount = 0;
        m_Image.enabled = true;
        img_Circle.enabled = true;
        currentTime = durationTime;
    }

    /*
     * Stop Filling the circle indicator
     */
    public void StopFilling ()
    {
        CancelInvoke("StartFilling");
        CancelInvoke("StopFilling");
        m_Image.enabled = false;
        img_Circle.enabled = false;
        currentTime = 0;
    }
}
