/*
 * Touch pad for walking. While a finger that went down inside the pad's rectangle is held,
 * virtualAxes is its offset from the pad's centre over the pad's radius, at most length 1.
 */
using UnityEngine;

public class Joystick : MonoBehaviour
{
    [HideInInspector]
    public Vector2 virtualAxes;

    private int m_FingerID = -1;
    private RectTransform m_Rect;

    void Awake()
    {
        m_Rect = GetComponent<RectTransform>();
    }

    void Update()
    {
        Vector2 centre = transform.position;
        Vector2 halfSize = m_Rect.sizeDelta / 2;
        bool held = false;
        virtualAxes = Vector2.zero;

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.touches[i];
            Vector2 offset = touch.position - centre;
            if (m_FingerID == -1 && touch.phase == TouchPhase.Began && Mathf.Abs(offset.x) <= halfSize.x && Mathf.Abs(offset.y) <= halfSize.y)
            {
                m_FingerID = touch.fingerId;
            }

            if (touch.fingerId == m_FingerID && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
            {
                held = true;
                virtualAxes = offset / halfSize.x;
                if (virtualAxes.magnitude > 1)
                    virtualAxes.Normalize();
            }
        }

        if (!held)
            m_FingerID = -1;
    }
}
