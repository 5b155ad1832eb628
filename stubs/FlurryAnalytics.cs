// Stand-in for the Flurry analytics helper (TORVONO): events are printed to the console instead of
// being sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVONO
{
    public class FlurryAnalyticsHelper : MonoBehaviour
    {
        public static FlurryAnalyticsHelper m_Instance;

        static FlurryAnalyticsHelper()
        {
            Host.OnReset += () => m_Instance = null;
        }

        void Awake()
        {
            m_Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void SendEvent(string name) { Debug.Log("Flurry: " + name); }

        public void LogEvent(string name, Dictionary<string, string> parameters)
        {
            Debug.Log("Flurry: " + name + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }
}
