// Stand-in for the Unity engine (UnityEngine): Animator with clips whose events are sent as messages.
// It renders nothing and plays no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class Clip
        {
            public string state;
            public float length;
            public AnimationEvent[] events;
        }

        class Playing
        {
            internal Clip m_Clip;
            internal string m_State;
            internal double m_Start;
            internal int m_Next;
            internal bool m_Loop;
        }

        [SerializeField] List<Clip> m_Clips = new List<Clip>();
        Dictionary<int, Playing> m_Layers = new Dictionary<int, Playing>();
        Dictionary<string, object> m_Params = new Dictionary<string, object>();

        public void AddClip(string state, float length, params AnimationEvent[] events)
        {
            var c = new Clip { state = state, length = length, events = (AnimationEvent[])events.Clone() };
            Array.Sort(c.events, (a, b) => a.time.CompareTo(b.time));
            m_Clips.RemoveAll(x => x.state == state);
            m_Clips.Add(c);
        }

        Clip Find(string state) { return m_Clips.Find(c => c.state == state); }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            layer = Math.Max(layer, 0);
            if (!enabled || float.IsNegativeInfinity(normalizedTime) && m_Layers.TryGetValue(layer, out Playing p) && p.m_State == stateName)
                return;
            Begin(layer, stateName, false, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        void Begin(int layer, string state, bool loop, float normalizedTime)
        {
            Clip c = Find(state);
            m_Layers[layer] = new Playing { m_Clip = c, m_State = state, m_Loop = loop, m_Start = Time.s_Time - normalizedTime * (c != null ? c.length : 0f) };
        }

        /// <summary>
        /// In this stub, turning a bool on plays the clip whose state has the parameter's name, on
        /// layer 0 and looping, and turning it off stops that loop; Unity changes states only
        /// through the controller's transitions.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            m_Params[name] = value;
            m_Layers.TryGetValue(0, out Playing p);
            if (value && !was && enabled && Find(name) != null)
                Begin(0, name, true, 0f);
            else if (!value && p != null && p.m_Loop && p.m_State == name)
                m_Layers.Remove(0);
        }

        public bool GetBool(string name) { return m_Params.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public int GetInteger(string name) { return m_Params.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }

        /// <summary>
        /// A trigger likewise plays the same-named clip once, straight away, whereas Unity only
        /// sets the trigger for the controller's transitions to use.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (enabled && Find(name) != null)
                Begin(0, name, false, 0f);
        }

        // sends the events whose time has passed since their state started
        internal void Tick()
        {
            if (!enabled || !gameObject.isLive || !gameObject.activeInHierarchy)
                return;
            foreach (int layer in new List<int>(m_Layers.Keys))
            {
                while (m_Layers.TryGetValue(layer, out Playing p) && p.m_Clip != null)
                {
                    double elapsed = Time.s_Time - p.m_Start + 1e-5;
                    AnimationEvent[] events = p.m_Clip.events;
                    if (p.m_Next < events.Length && events[p.m_Next].time <= elapsed)
                        gameObject.SendMessage(events[p.m_Next++].functionName);
                    else if (p.m_Loop && p.m_Clip.length > 0f && elapsed >= p.m_Clip.length)
                    {
                        p.m_Start += p.m_Clip.length;
                        p.m_Next = 0;
                    }
                    else
                        break;
                }
            }
        }
    }
}
