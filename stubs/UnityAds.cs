// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): videos are ready once initialized
// with a real-looking game id (digits only) and always play to their end.
using System.Text.RegularExpressions;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool s_Ready;

        static Advertisement()
        {
            Host.OnReset += () => s_Ready = false;
        }

        public static void Initialize(string gameId, bool testMode)
        {
            // Placeholders such as "YOUR_UNITY_ADS_ANDROID_GAME_ID" never get an ad.
            s_Ready = gameId != null && Regex.IsMatch(gameId, @"^[0-9]+\z");
        }

        public static bool IsReady(string placementId)
        {
            return s_Ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
                options.resultCallback(s_Ready ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
