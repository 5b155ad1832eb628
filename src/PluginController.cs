/*
 * Sets up the game's service plugins when the scene wakes and handles their notification
 * callbacks. Awake passes the coin pack IDs and key to IAPController and spawns the analytics and
 * ads prefabs only when no instance is found. It starts OneSignal and the UTNotifications manager
 * only while no UTNotificationsManager object exists. On pause it schedules reminder and day-based
 * reward notifications, and on resume it cancels them. When a reward notification arrives, its
 * coins are added to the total stored in ObscuredPrefs. Awake also starts the store.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using TORVONO;
using OneSignalPush.MiniJSON;

using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;


public class PluginController : MonoBehaviour
{
    public GameObject m_Flurry;
    public GameObject m_AdsManager;

    //One Signal
    static OneSignal.NotificationReceived notificationReceivedDelegate;
    static OneSignal.NotificationOpened notificationOpenedDelegate;
    //store
    public string m_SecKey = string.Empty;
    /// <summary>
    /// Entries line up by index with kCoinIAPIDs, c150 with C_150 and so on, so the two arrays must
    /// keep the same order and length.
    /// </summary>
    public string[] kCoinIAPStoreIDs = new string[7] { "com.telsavel.c150", "com.telsavel.c300", "com.telsavel.c800", "com.telsavel.c1650", "com.telsavel.c2500", "com.telsavel.c5555", "com.telsavel.c10000" };
    public string[] kCoinIAPIDs = new string[7] { "C_150", "C_300", "C_800", "C_1650", "C_2500", "C_5555", "C_10000" };


    void Awake()
    {
        // Copied in Awake so IAPController holds the key and IDs before any script's Start runs.
        IAPController.Instance.m_SecKey = m_SecKey;
        IAPController.Instance.kCoinIAPIDs = kCoinIAPIDs;
        IAPController.Instance.kCoinIAPStoreIDs = kCoinIAPStoreIDs;
        IAPController.Instance.Init();

        // Each prefab is created only when no existing FlurryAnalyticsHelper or AdsManager is
        // found, which keeps a single instance of each.
        var findingFlurry = FindObjectOfType<FlurryAnalyticsHelper>();
        if (findingFlurry == null)
        {
            Instantiate(m_Flurry);
        }

        var findAdsManager = FindObjectOfType<AdsManager>();
        if (findAdsManager == null)
        {
            Instantiate(m_AdsManager);
        }
        
        // Push setup runs only while no object named UTNotificationsManager exists, so the handler
        // below is not subscribed a second time.
        if (GameObject.Find("UTNotificationsManager") == null)
        {
            Debug.Log("Push");
            OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);
            // OneSignal routes received and opened pushes to the two static handlers below, and
            // pushes that arrive while the app is in focus are still shown as notifications.
            OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null).HandleNotificationReceived(HandleNotificationReceived).HandleNotificationOpened(HandleNotificationOpened).InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification).EndInit();

            UTNotifications.Manager.Instance.OnNotificationsReceived += Manager_Instance_OnNotificationsReceived;
            UTNotifications.Manager.Instance.Initialize(true, 0, false);
        }
    }


    /// <summary>
    /// Only the last notification in the batch is read, and only when its userData carries
    /// event_type. That value, set in OnApplicationPause, picks the reward: day7 gives 100 coins,
    /// day20 gives 200, day30 gives 300 and day45 gives 500, while day2 only logs.
    /// </summary>
    void Manager_Instance_OnNotificationsReceived(IList<UTNotifications.ReceivedNotification> receivedNotifications)
    {
        if (receivedNotifications[receivedNotifications.Count - 1].userData != null && receivedNotifications[receivedNotifications.Count - 1].userData.ContainsKey("event_type"))
        {
            string t = receivedNotifications[receivedNotifications.Count - 1].userData["event_type"];

            switch (t)
            {
                case "day2":
                    Debug.LogWarning("yeah " + t);
                    break;

                case "day7":
                    Debug.LogWarning("yeah " + t);
                    GetPrizeFromPush(100);
                    break;

                case "day20":
                    Debug.LogWarning("yeah " + t);
                    GetPrizeFromPush(200);
                    break;

                case "day30":
                    Debug.LogWarning("yeah " + t);
                    GetPrizeFromPush(300);
                    break;

                case "day45":
                    Debug.LogWarning("yeah " + t);
                    GetPrizeFromPush(500);
                    break;

                default:
                    Debug.LogWarning("Unexpected event_type: " + t);
                    break;
            }
        }
    }

    /// <summary>
    /// Logs the grant, then adds it to the Coins total in ObscuredPrefs. For example, a stored 250
    /// plus a day20 reward leaves 450.
    /// </summary>
    void GetPrizeFromPush(int _Coins)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("CoinsCount", _Coins.ToString());

        FlurryAnalyticsHelper.m_Instance.LogEvent("Got Prize From Local Push", values);

        int coins = ObscuredPrefs.GetInt("Coins", 0);

        coins += _Coins;

        ObscuredPrefs.SetInt("Coins", coins);
    }

    /// <summary>
    /// Only logs the body, display type and any extra data; no coins are granted here.
    /// </summary>
    static void HandleNotificationReceived(OSNotification notification)
    {
        OSNotificationPayload payload = notification.payload;
        string message = payload.body;

        print("GameControllerExample:HandleNotificationReceived: " + message);
        print("displayType: " + notification.displayType);

        Dictionary<string, object> additionalData = payload.additionalData;
        if (additionalData == null)
        {
            Debug.Log("[HandleNotificationReceived] Additional Data == null");
            return;
        }
        Debug.Log("[HandleNotificationReceived] message " + message + ", additionalData: " + Json.Serialize(additionalData));
        

    }


    /// <summary>
    /// Reports every opened remote notification to analytics, then logs its payload and the pressed
    /// button ID when one exists.
    /// </summary>
    public static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        OSNotificationPayload payload = result.notification.payload;
        string message = payload.body;
        string actionID = result.action.actionID;

        print("GameControllerExample:HandleNotificationOpened: " + message );

        FlurryAnalyticsHelper.m_Instance.SendEvent("Opened Remote Notification");

        Dictionary<string, object> additionalData = payload.additionalData;
        if (additionalData == null)
        {
            Debug.Log("[HandleNotificationOpened] Additional Data == null");
        }
        else
        {
            Debug.Log("[HandleNotificationOpened] message " + message + ", additionalData: " + Json.Serialize(additionalData));
        }
                
        if (actionID != null)
            Debug.Log("Pressed ButtonId: " + actionID);
    }


    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // When Engine.m_CanSendPush is false, pausing schedules nothing at all.
            if (!TelsaVel.Engine.m_CanSendPush)
                return;


            // This is the time until the free gift unlocks. If the gift time has already passed,
            // the interval is negative and no reminder is sent.
            TimeSpan interval = Global.uiController.m_GiftAvailableTime.Subtract(DateTime.Now);
            Debug.Log("TTTTT"+interval.TotalSeconds);
            if (interval.TotalSeconds > 0)
            {
                LocalNotificationController.SendNotification(ELocalNotification.FreeGift, interval.TotalSeconds, "Adventurer", "Your free gift is waiting for you", null);
            }


            interval = Global.uiController.m_BonusAvailableTime.Subtract(DateTime.Now);
            Debug.Log("ZZZZZZZ" + interval.TotalSeconds);
            if (interval.TotalSeconds > 0)
            {
                LocalNotificationController.SendNotification(ELocalNotification.Quest, interval.TotalSeconds, "Adventurer", "New Quest is waiting for you", null);
            }


            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("event_type", ELocalNotification.day2.ToString());
            // Each reward is scheduled a fixed number of seconds ahead, for example 2*24*60*60 =
            // 172800 for day2. It carries event_type so that
            // Manager_Instance_OnNotificationsReceived can pick the coin amount.
            LocalNotificationController.SendNotification(ELocalNotification.day2, 2L * 24L * 60L * 60, "Adventurer !!!", "New worlds are waiting !!!", data);

            data.Clear();
            data.Add("event_type", ELocalNotification.day7.ToString());
            LocalNotificationController.SendNotification(ELocalNotification.day7, 7L * 24L * 60L * 60, "Adventurer !!!", "You just unlocked 50 coins of gold!", data);
            
            data.Clear();
            data.Add("event_type", ELocalNotification.day20.ToString());
            LocalNotificationController.SendNotification(ELocalNotification.day20, 20L * 24L * 60L * 60, "Adventurer !!!", "You just unlocked 100 coins of gold!", data);

            data.Clear();
            data.Add("event_type", ELocalNotification.day30.ToString());
            LocalNotificationController.SendNotification(ELocalNotification.day30, 30L * 24L * 60L * 60, "Adventurer !!!", "You just unlocked 150 coins of gold!", data);

            data.Clear();
            data.Add("event_type", ELocalNotification.day45.ToString());
            LocalNotificationController.SendNotification(ELocalNotification.day45, 45L * 24L * 60L * 60, "Adventurer !!!", "You just unlocked 200 coins of gold!", data);
        }
        else
        {
            // Resuming cancels every scheduled notification, and the next pause schedules them
            // again with fresh intervals.
            LocalNotificationController.CancelAll();
        }
    }
}
