using UnityEngine;
using UnityEngine.Advertisements;
using AdColony;

/// <summary>
/// Persistent singleton that shows rewarded videos, Unity Ads first and AdColony as fallback. Zone
/// 0 grants a doubled gift, zone 1 free coins.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;
    public string UnityAdsAndroidID = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
    public string UnityAdsiOSID = "YOUR_UNITY_ADS_IOS_GAME_ID";

    public string AdcolonyAndroidAppID = "YOUR_ADCOLONY_ANDROID_APP_ID";
    public string AdcolonyiOSAppID = "YOUR_ADCOLONY_IOS_APP_ID";
    [Tooltip("0 - double coins 1 - free coins")]
    public string[] AdcolonyAndroidVideoIDs = new string[] { "YOUR_ADCOLONY_ANDROID_ZONE_ID_0", "YOUR_ADCOLONY_ANDROID_ZONE_ID_1" };
    [Tooltip("0 - double coins 1 - free coins")]
    public string[] AdcolonyiOSVideoIDs = new string[] { "YOUR_ADCOLONY_IOS_ZONE_ID_0", "YOUR_ADCOLONY_IOS_ZONE_ID_1" };

    private AdColony.InterstitialAd m_DoubleCoins;
    private AdColony.InterstitialAd m_FreeCoins;

    /// <summary>
    /// The zone of the last video request; -1 until ShowRewardVideo is called, and rewards are
    /// refused while it is -1.
    /// </summary>
    int m_Zone = -1;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);

#if UNITY_IOS
        // An iOS build uses the iOS ids wherever the Android ones are read below.
        UnityAdsAndroidID = UnityAdsiOSID;
        AdcolonyAndroidAppID = AdcolonyiOSAppID;
        AdcolonyAndroidVideoIDs = AdcolonyiOSVideoIDs;
#endif

        Advertisement.Initialize(UnityAdsAndroidID, false);
        ConfigureADCPlugin();
    }

    public void ConfigureADCPlugin()
    {
        var appOptions = new AppOptions();
        appOptions.UserId = "Pixel";
        appOptions.AdOrientation = AdOrientationType.AdColonyOrientationAll;

        Ads.Configure(AdcolonyAndroidAppID, appOptions, AdcolonyAndroidVideoIDs);
        AdOptions ad_options = new AdOptions();
        ad_options.ShowPrePopup = false;
        ad_options.ShowPostPopup = false;
        // Both zones are preloaded; loaded ads arrive through OnRequestInterstitial.
        Ads.RequestInterstitialAd(AdcolonyAndroidVideoIDs[0], ad_options);
        Ads.RequestInterstitialAd(AdcolonyAndroidVideoIDs[1], ad_options);

        Ads.OnRewardGranted += AdColony_Ads_OnRewardGranted;
        Ads.OnRequestInterstitial += AdColony_Ads_OnRequestInterstitial;
        Ads.OnRequestInterstitialFailed += AdColony_Ads_OnRequestInterstitialFailed;
    }

    private void AdColony_Ads_OnRequestInterstitialFailed() { }

    private void AdColony_Ads_OnRequestInterstitial(AdColony.InterstitialAd obj)
    {
        Debug.Log("AdColony_Ads_OnRequestInterstitial --- " + obj.ZoneId);
        // The zone id matching index 0 is the double-coins ad; any other zone fills the free-coins
        // slot.
        if (obj.ZoneId == AdcolonyAndroidVideoIDs[0])
        {
            m_DoubleCoins = obj;
        }
        else
        {
            m_FreeCoins = obj;
        }
    }

    void AdColony_Ads_OnRewardGranted(string zoneId, bool success, string name, int amount)
    {
        Global.uiController.msgBox_VideoLoading.SetActive(false);
        if (success)
        {
            Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);

            // The reward follows the requested zone in m_Zone, not the zoneId reported by the
            // callback.
            if (m_Zone < 0)
            {
                Debug.Log("Zone is not recognized");
                return;
            }

            if (m_Zone == 0)
            {
                Global.uiController.GetGift(false);
            }
            else
            {
                // Free coins from AdColony use the amount it reports, while the other paths grant
                // a fixed 10.
                Global.uiController.AddCoins(amount, true);
            }
        }
        else
        {
            Global.uiController.msgBox_VideoFailed.SetActive(true);
            Debug.LogWarning("V4VC FAILED!");
        }
    }

    public void WatchedVideo()
    {
        if (m_Zone < 0)
        {
            Debug.Log("Zone is not recognized");
            return;
        }

        if (m_Zone == 0)
        {
            TORVONO.FlurryAnalyticsHelper.m_Instance.SendEvent("AdColony Got Double Reward");

            Global.uiController.GetGift(false);
        }
        else
        {
            TORVONO.FlurryAnalyticsHelper.m_Instance.SendEvent("AdColony Got Free Coins");

            Global.uiController.AddCoins(10, true);
        }

        Debug.Log("Windows Video completed. User rewarded " + 1 + " credits.");
    }

    public void AdFailedToDisplay()
    {
        Global.uiController.msgBox_VideoLoading.SetActive(false);
        Global.uiController.msgBox_VideoFailed.SetActive(true);
        Debug.Log("Windows Video failed.");
    }

    void HandleShowResult(ShowResult result)
    {
        // The loading box closes for every result, including skips, which grant nothing.
        Global.uiController.msgBox_VideoLoading.SetActive(false);
        switch (result)
        {
            case ShowResult.Finished:
                if (m_Zone < 0)
                {
                    Debug.Log("Zone is not recognized");
                    return;
                }

                if (m_Zone == 0)
                {
                    TORVONO.FlurryAnalyticsHelper.m_Instance.SendEvent("Unity Got Double Reward");

                    Global.uiController.GetGift(false);
                }
                else
                {
                    TORVONO.FlurryAnalyticsHelper.m_Instance.SendEvent("Unity Got Free Coins");

                    Global.uiController.AddCoins(10, true);
                }

                Debug.Log("Video completed. User rewarded " + 1 + " credits.");
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                break;
            case ShowResult.Failed:
                Global.uiController.msgBox_VideoFailed.SetActive(true);
                Debug.LogError("Video failed to show.");
                break;
        }
    }

    public void ShowRewardVideo(int zone)
    {
        // The zone must be stored before showing, since the result callbacks read it to pick the
        // reward.
        m_Zone = zone;
        Global.uiController.msgBox_VideoLoading.SetActive(true);

        // Unity Ads is preferred; AdColony is used only when no Unity video is ready, and an
        // unloaded AdColony ad shows the failure box.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            if (m_Zone == 1)
            {
                if (m_FreeCoins != null)
                {
                    AdColony.Ads.ShowAd(m_FreeCoins);
                }
                else
                {
                    AdFailedToDisplay();
                }
            }
            else
            {
                if (m_DoubleCoins != null)
                {
                    AdColony.Ads.ShowAd(m_DoubleCoins);
                }
                else
                {
                    AdFailedToDisplay();
                }
            }
        }
    }
}
