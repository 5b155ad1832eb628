// Stand-in for the AdColony ads SDK: a zone of a configured app loads an ad on the next frame when
// the app and zone ids have AdColony's form, and showing an ad grants the zone's reward.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace AdColony
{
    public enum AdOrientationType { AdColonyOrientationPortrait, AdColonyOrientationLandscape, AdColonyOrientationAll }

    public class AppOptions
    {
        public string UserId;
        public AdOrientationType AdOrientation;
    }

    public class AdOptions
    {
        public bool ShowPrePopup;
        public bool ShowPostPopup;
    }

    public class InterstitialAd
    {
        public string ZoneId;
    }

    public static class Ads
    {
        public static event Action<string, bool, string, int> OnRewardGranted;
        public static event Action<InterstitialAd> OnRequestInterstitial;
        public static event Action OnRequestInterstitialFailed;

        static string s_AppId;
        static List<string> s_Zones = new List<string>();
        static Loader s_Loader;

        // Answers requests on a later frame, as the SDK does after its network call.
        class Loader : MonoBehaviour
        {
            internal Queue<Action> m_Jobs = new Queue<Action>();

            void Update()
            {
                while (m_Jobs.Count > 0)
                    m_Jobs.Dequeue()();
            }
        }

        static Ads()
        {
            Host.OnReset += () =>
            {
                OnRewardGranted = null;
                OnRequestInterstitial = null;
                OnRequestInterstitialFailed = null;
                s_AppId = null;
                s_Zones.Clear();
                s_Loader = null;
            };
        }

        public static void Configure(string appId, AppOptions options, params string[] zoneIds)
        {
            s_AppId = appId;
            s_Zones = new List<string>(zoneIds);
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions options)
        {
            bool fill = s_AppId != null && Regex.IsMatch(s_AppId, @"^app[A-Za-z0-9]+\z")
                && zoneId != null && Regex.IsMatch(zoneId, @"^vz[A-Za-z0-9]+\z") && s_Zones.Contains(zoneId);
            if (s_Loader == null)
            {
                GameObject go = new GameObject("AdColony");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Loader = go.AddComponent<Loader>();
            }
            s_Loader.m_Jobs.Enqueue(() =>
            {
                if (fill)
                    OnRequestInterstitial?.Invoke(new InterstitialAd { ZoneId = zoneId });
                else
                    OnRequestInterstitialFailed?.Invoke();
            });
        }

        public static void ShowAd(InterstitialAd ad)
        {
            // One fixed reward for every zone: 10 coins, granted when the video ends.
            OnRewardGranted?.Invoke(ad.ZoneId, true, "coins", 10);
        }
    }
}
