/*
 * Checks free-coin videos, store purchases, local reminders, push handling, the rating prompt and
 * coin tamper detection through a Game, by reading texts and panels and what the game writes to
 * the console. Log captures output only while its action runs. Placeholders is passed as a Game's
 * inspector, so it edits the ad ids after the scene is built and before it wakes. Scheduled reads
 * the reminders the game stored in the test's save folder, and some tests quit and start the app
 * again to check what is read at start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Runs the action and returns what the game logged meanwhile.
    /// </summary>
    static string Log(Action action)
    {
        // Game's constructor already points Console.Out at its own log. Saving and restoring the
        // writer here sends only the action's output to this writer, so Game.Dispose's "Error:"
        // check does not see those lines.
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
    }

    static bool Active(Game game, string path)
    {
        return game.Find(path).activeInHierarchy;
    }

    /// <summary>
    /// Leaves the scene's AdsManager with the placeholder ids of the Unity Ads game, and of the
    /// AdColony app too, in its inspector.
    /// </summary>
    static Action Placeholders(bool adColony)
    {
        // Runs inside Game.Start after Scene.Build. With adColony false, only the Unity Ads id is
        // a placeholder, so the video has to come from AdColony.
        return () =>
        {
            AdsManager ads = UnityEngine.Object.FindObjectOfType<PluginController>().m_AdsManager.GetComponent<AdsManager>();
            ads.UnityAdsAndroidID = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
            if (adColony)
                ads.AdcolonyAndroidAppID = "YOUR_ADCOLONY_ANDROID_APP_ID";
        };
    }

    static void WatchForFreeCoins(Game game)
    {
        game.Click("Canvas/MainPanel/Btn_Menu");
        game.Click("Canvas/MenuPanel/Panel_Buttons/Btn_FreeCoin");
        game.Click("Canvas/MsgBox_FreeCoins/Btn_Watch");
        game.Click("Canvas/MenuPanel/Panel_Buttons/Btn_Close");
    }

    static void OpenShop(Game game)
    {
        game.Click("Canvas/MainPanel/Btn_Menu");
        game.Click("Canvas/MenuPanel/Panel_Buttons/Btn_FreeCoin");
        game.Click("Canvas/MsgBox_FreeCoins/Btn_Shop");
    }

    /// <summary>
    /// The ids of the notifications the device holds.
    /// </summary>
    static string Scheduled(Game game)
    {
        string file = Path.Combine(game.Folder, "Notifications.txt");
        // Each line's text before the first tab is taken as an id. A missing file and an empty
        // file both give "".
        return File.Exists(file) ? string.Join(",", Array.ConvertAll(File.ReadAllLines(file), l => l.Split('\t')[0])) : "";
    }

    [Fact]
    public void FailedVideoShowsTheFailureBoxAndAddsNoCoins()
    {
        using (Game game = new Game(inspector: Placeholders(true)))
        {
            // With both ad ids left as placeholders, no video plays: the failure box shows, the
            // loading box is hidden and the coins stay at 0.
            WatchForFreeCoins(game);

            Assert.True(Active(game, "Canvas/MsgBox_VideoFailed"));
            Assert.False(Active(game, "Canvas/MsgBox_VideoLoading"));
            Assert.Equal("0", game.Text("Canvas/MainPanel/Text_Coins"));
        }
    }

    [Fact]
    public void FreeCoinsVideoComesFromUnityAdsFirstAndFromAdColonyWithoutIt()
    {
        using (Game game = new Game())
        {
            // The default ids give a Unity Ads video worth 10 coins. The second Game starts only
            // after the first is disposed, because they share statics.
            Assert.Contains("Unity Got Free Coins", Log(() => WatchForFreeCoins(game)));
            Assert.Equal("10", game.Text("Canvas/MainPanel/Text_Coins"));
            Assert.Equal("10", game.Text("Canvas/CoinsInfo/Text_Count"));
        }
        using (Game game = new Game(inspector: Placeholders(false)))
        {
            Assert.Contains("V4VC SUCCESS", Log(() => WatchForFreeCoins(game)));
            Assert.Equal("10", game.Text("Canvas/MainPanel/Text_Coins"));
            Assert.False(Active(game, "Canvas/MsgBox_VideoLoading"));
            Assert.False(Active(game, "Canvas/MsgBox_VideoFailed"));
        }
    }

    [Fact]
    public void ShopShowsTheStorePricesAndAPaidPackAddsItsCoins()
    {
        using (Game game = new Game())
        {
            OpenShop(game);
            Assert.Equal("$0.99", game.Text("Canvas/ShopPanel/Btn_InApp_01/Price/Text"));
            Assert.Equal("$49.99", game.Text("Canvas/ShopPanel/Btn_InApp_07/Price/Text"));

            // Paid makes the store report the purchase as paid. Pack 02 adds 300 coins once 0.3 s
            // have passed, and the loading box closes.
            UnityPurchasing.Paid = true;
            game.Click("Canvas/ShopPanel/Btn_InApp_02");
            game.Do("run 0.3");

            Assert.Equal("300", game.Text("Canvas/MainPanel/Text_Coins"));
            Assert.Equal("300", game.Text("Canvas/CoinsInfo/Text_Count"));
            Assert.False(Active(game, "Canvas/ShopPanel/ShopLoading"));
        }
    }

    [Fact]
    public void UnpaidPurchaseClosesTheLoadingBoxAndAddsNoCoins()
    {
        using (Game game = new Game())
        {
            OpenShop(game);
            // With Paid not set in this test, the purchase fails: the loading box closes, the shop
            // stays open and no coins are added.
            game.Click("Canvas/ShopPanel/Btn_InApp_01");
            game.Do("run 0.3");

            Assert.False(Active(game, "Canvas/ShopPanel/ShopLoading"));
            Assert.True(Active(game, "Canvas/ShopPanel"));
            Assert.Equal("0", game.Text("Canvas/MainPanel/Text_Coins"));
        }
    }

    [Fact]
    public void PauseSchedulesGiftAndDayRemindersAndResumeCancelsThem()
    {
        using (Game game = new Game())
        {
            game.Click("Canvas/MainPanel/Btn_Gift");
            // Collecting the gift starts its timer. Pausing must then store reminders with the ids
            // 0,2,3,4,5,6, and resuming must remove them all.
            game.Click("Canvas/GiftPanel/Btn_Collect");

            game.Do("pause");
            Assert.Equal("0,2,3,4,5,6", Scheduled(game));
            game.Do("resume");
            Assert.Equal("", Scheduled(game));
        }
    }

    [Fact]
    public void NotificationsOffSchedulesNothing()
    {
        using (Game game = new Game())
        {
            game.Click("Canvas/MainPanel/Btn_Menu");
            game.Click("Canvas/MenuPanel/Panel_Buttons/Btn_Options");
            // Clicking the On button turns notifications off, as the options test shows with
            // m_CanSendPush false, so pausing stores nothing.
            game.Click("Canvas/OptionsPanel/Toggle_Notifications/Btn_On");
            game.Click("Canvas/OptionsPanel/Btn_Save");

            game.Do("pause");

            Assert.Equal("", Scheduled(game));
        }
    }

    [Fact]
    public void DueDay7NotificationAddsCoinsAndAPushIsLoggedByBothHandlersAtStart()
    {
        using (Game game = new Game(coins: 5))
        {
            // While the app is closed, the day 7 reminder comes due and a push arrives.
            Commands.Execute("quit");
            // Quitting first means that the reminder and the push file are found only when the app
            // starts again.
            UTNotifications.Manager.Instance.ScheduleNotification(0, "Adventurer", "Day 7", 3, new Dictionary<string, string> { { "event_type", "day7" } }, null, -1);
            Directory.CreateDirectory(Path.Combine(game.Folder, "PushInbox"));
            File.WriteAllText(Path.Combine(game.Folder, "PushInbox", "1.json"), "{\"body\":\"Hi\",\"additionalData\":{\"gift\":5},\"actionID\":\"ok\"}");

            string log = Log(() => game.Start());

            // The saved 5 coins become 105, and both push handlers log the message text, its data
            // and the pressed button id.
            Assert.Equal("105", game.Text("Canvas/MainPanel/Text_Coins"));
            Assert.Contains("[HandleNotificationReceived] message Hi, additionalData: {\"gift\":5}", log);
            Assert.Contains("[HandleNotificationOpened] message Hi, additionalData: {\"gift\":5}", log);
            Assert.Contains("Pressed ButtonId: ok", log);
        }
    }

    [Fact]
    public void RatingPromptComesSomeSecondsAfterStart()
    {
        using (Game game = new Game())
        {
            // Within 7 s of run time after the loading screen, the rating prompt's text is logged.
            Assert.Contains("UniRate: Rate this game?", Log(() => game.Do("run 7")));
        }
    }

    [Fact]
    public void CoinsAlteredOutsideTheGameAreReportedAsCheating()
    {
        using (Game game = new Game(coins: 5))
        {
            Commands.Execute("quit");
            // The plain prefs value under "Coins" no longer matches the 5 coins saved through
            // ObscuredPrefs. At start the game logs the detection, and the coins show 0.
            PlayerPrefs.SetString("Coins", "999");

            string log = Log(() => game.Start());

            Assert.Contains("Cheater Detected!", log);
            Assert.Equal("0", game.Text("Canvas/MainPanel/Text_Coins"));
        }
    }
}
