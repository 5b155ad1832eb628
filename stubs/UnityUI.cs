// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): UI values, events and the
// graphic raycast by screen rectangles. It renders nothing and plays no sound.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction a in m_Calls.ToArray())
                a();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [SerializeField] List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in m_Calls.ToArray())
                a(arg0);
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }

        /// <summary>
        /// The event system argument is dropped in this stub; Unity's PointerEventData keeps it as
        /// its eventSystem.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        public enum OriginHorizontal
        {
            Left,
            Right
        }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] int m_FillOrigin;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value)
                    return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;

        /// <summary>
        /// This stub has no onValueChanged event or step rounding; Unity's Scrollbar raises
        /// onValueChanged when the clamped value changes.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : Behaviour
    {
        public Scrollbar verticalScrollbar;
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();
        [SerializeField] UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();

        public UnityEvent<string> onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public UnityEvent<string> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; text = m_Text; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string t = value ?? "";
                if (m_CharacterLimit > 0 && t.Length > m_CharacterLimit)
                    t = t.Substring(0, m_CharacterLimit);
                if (t == m_Text)
                    return;
                m_Text = t;
                m_OnValueChanged.Invoke(t);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public UnityEvent<int> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                // No clamp to the options here: Unity's Dropdown clamps the value to the option
                // list's index range.
                if (value == m_Value)
                    return;
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class GraphicRaycaster : Behaviour
    {
        // graphics of this hierarchy whose screen rectangle (centre = position, size = sizeDelta) holds the point
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Hits are appended in hierarchy order, a parent before its children, unsorted;
            // Unity's GraphicRaycaster sorts them by depth, frontmost first, and tests the
            // graphic's real rect through the canvas camera.
            Collect(transform, eventData.position, resultAppendList);
        }

        static void Collect(Transform t, Vector2 p, List<RaycastResult> results)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            if (t is RectTransform r)
            {
                Vector3 c = r.position;
                Vector2 half = r.sizeDelta * 0.5f;
                foreach (Component comp in t.gameObject.m_Components)
                    if (comp is Graphic g && g.enabled && g.raycastTarget && Math.Abs(p.x - c.x) <= half.x && Math.Abs(p.y - c.y) <= half.y)
                    {
                        results.Add(new RaycastResult { gameObject = t.gameObject });
                        break;
                    }
            }
            for (int i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), p, results);
        }
    }
}
