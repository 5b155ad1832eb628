/*
 * Drives the menu, hotbar, premium block shop, skin shop, gift panel and options through a Game,
 * clicking UI paths and reading back texts, active flags and the UI controller's hotbar array.
 * Each test builds its own Game in a using block, so saves go to a fresh folder and Dispose fails
 * the test if "Error:" was logged. The helpers chain clicks in the order the panels open, because
 * each click targets an object that the click before it made visible. The restart checks compare
 * what was saved before the quit with what the app shows after it starts again.
 */
using System.Text.RegularExpressions;
using TelsaVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The path pieces are joined with ids or child names, so Blocks + "203" gives
    /// "Canvas/MenuPanel/Scroll_Blocks/ScrollableList/Btn_Block_203". The panel prefixes end in a
    /// slash so that child names can be appended directly.
    /// </summary>
    const string MenuButton = "Canvas/MainPanel/Btn_Menu", Coins = "Canvas/MainPanel/Text_Coins", Menu = "Canvas/MenuPanel/", Blocks = Menu + "Scroll_Blocks/ScrollableList/Btn_Block_", Slots = "Canvas/InventoryButtons/Slot_";
    const string BuyOrAdd = "Canvas/MsgBox_BuyOrAdd/", BuyBox = "Canvas/MsgBox_BuyPremiumBlocks/", Skins = "Canvas/MsgBox_BuySkins/", Gift = "Canvas/GiftPanel/", Options = "Canvas/OptionsPanel/";
    const string Premium = Menu + "Scroll_Premium/ScrollableList/Btn_Block_", Characters = Menu + "Scroll_Skins/ScrollableList/Btn_Character_";
    /// <summary>
    /// Drag moves one touch 60 pixels to the right from the screen centre (640,360 to 700,360). The
    /// options test measures the camera turn it causes before and after a restart.
    /// </summary>
    const string Field = BuyBox + "Item_Count/InputField", Drag = "touch 1 began 640 360\ntouch 1 moved 700 360\ntouch 1 ended 700 360";

    /// <summary>
    /// Opens the menu, switches to the premium tab and taps the block's button, which brings up the
    /// buy-or-add box that Buy and the shop tests work in.
    /// </summary>
    static void OpenPremium(Game game, int id)
    {
        game.Click(MenuButton);
        game.Click(Menu + "Tab_Premium");
        game.Click(Premium + id);
    }

    // Buys the typed count of a premium block and puts its stock on the hotbar (slot 4).
    static void Buy(Game game, int id, string count)
    {
        OpenPremium(game, id);
        game.Click(BuyOrAdd + "Btn_Buy");
        // The count goes in as text through the set command, so the field's clamping to 1..999
        // applies to it, as TheCountStaysWithin1To999 shows.
        game.Do("set " + Field + " " + count);
        game.Click(BuyBox + "Btn_Buy");
        // Add only has an effect if the purchase went through; with no stock the Add button stays
        // non-interactable.
        game.Click(BuyOrAdd + "Btn_Add");
    }

    /// <summary>
    /// Uses activeInHierarchy, so a child of a hidden panel counts as inactive. The NeedToBuy
    /// checks use activeSelf because only that object's own flag matters there.
    /// </summary>
    static bool Active(Game game, string path)
    {
        return game.Find(path).activeInHierarchy;
    }

    /// <summary>
    /// A button that is shown but greyed out reports false here.
    /// </summary>
    static bool Clickable(Game game, string path)
    {
        return game.Find(path).GetComponent<Button>().interactable;
    }

    /// <summary>
    /// Slot paths count from 1 and the array from 0, so Slot(2) reads inventoryBlocks[1]. A
    /// blockIndex of 0 marks an empty slot, the same test Game.Hold uses to find the first free
    /// slot.
    /// </summary>
    static int Slot(int number)
    {
        return Global.uiController.inventoryBlocks[number - 1].blockIndex;
    }

    static string Skin()
    {
        return Global.playerController.thirdPerson.skinnedMesh.material.name;
    }

    static string Stock(Game game, int id)
    {
        return game.Text(Premium + id + "/Info/Text_Count");
    }

    [Fact]
    public void MenuSwitchesTabsScrollsAndATappedBlockIsHeldFromTheHotbar()
    {
        using (Game game = new Game())
        {
            game.Click(MenuButton);
            game.Click(Menu + "Tab_Premium");
            Assert.True(Active(game, Menu + "Scroll_Premium"));
            Assert.False(Active(game, Menu + "Scroll_Blocks"));
            game.Click(Menu + "Tab_Blocks");
            Scrollbar bar = game.Find(Menu + "Scroll_Blocks/Scrollbar").GetComponent<Scrollbar>();
            // A touch held at y 250 for 0.3 s scrolls the block list so that the bar's value ends
            // strictly inside 0.01..0.9; a shorter touch at y 450 must then raise the value above
            // that.
            game.Do("touch 3 began 1100 250\nrun 0.3\ntouch 3 ended 1100 250");
            float down = bar.value;
            game.Do("touch 3 began 1100 450\nrun 0.1\ntouch 3 ended 1100 450");
            Assert.InRange(down, 0.01f, 0.9f);
            Assert.True(bar.value > down);

            // Slot 1 already holds block 156 at start, so block 203 goes to slot 2, the first free
            // one, and clicking slot 2 after the menu closes makes it the held block.
            game.Click(Blocks + "203");
            game.Click(Menu + "Panel_Buttons/Btn_Close");
            game.Click(Slots + "2");

            Assert.False(Active(game, "Canvas/MenuPanel"));
            Assert.True(Active(game, Slots + "2/Block_203"));
            Assert.Equal(game.Find(Slots + "2").transform.position, game.Find("Canvas/SelectIcon").transform.position);
            // The held block shows as the active child of the player's block inventory, alongside
            // the select icon sitting on the slot.
            Assert.True(Global.playerController.m_BlockInventory.transform.Find("Blocks/Block_203").gameObject.activeSelf);
        }
    }

    [Fact]
    public void ABlockTakesOnlyTheFirstFreeSlotOnceAndSlotOneIsNeverCleared()
    {
        using (Game game = new Game())
        {
            // Hold(4) puts block 4 in slot 2 and holds it. With the menu open, slot 1 shows no
            // Delete control.
            game.Hold(4);
            game.Click(MenuButton);
            Assert.False(Active(game, Slots + "1/Delete"));
            game.Click(Blocks + "3");
            game.Click(Blocks + "3");
            game.Click(Blocks + "4");
            game.Click(Slots + "1");
            game.Click(Slots + "2");
            // Block 3 lands in slot 3 just once despite two clicks. After the clicks on slots 1
            // and 2, slot 1 keeps its starting 156 while slot 2, which held block 4, ends up
            // empty, so the select icon hides.
            Assert.Equal(new[] { 156, 0, 3, 0 }, new[] { Slot(1), Slot(2), Slot(3), Slot(4) });
            Assert.False(Active(game, "Canvas/SelectIcon"));

            // The free slots are 2 and 4 to 8, six in all, for seven ids: 5 takes slot 2, 30, 31,
            // 95 and 203 take slots 4 to 7, 70 takes slot 8, and 71 finds no room.
            foreach (int id in new[] { 5, 30, 31, 95, 203, 70, 71 })
                game.Click(Blocks + id);

            Assert.Equal(5, Slot(2));
            Assert.Equal(70, Slot(8));
            Assert.DoesNotContain(Global.uiController.inventoryBlocks, slot => slot.blockIndex == 71);
        }
    }

    [Fact]
    public void BuyingPremiumBlocksSpendsCoinsRaisesTheStockAndAddPutsThemOnTheHotbar()
    {
        using (Game game = new Game(coins: 100))
        {
            // With 100 coins and no stock, the box shows count 0 and Add is disabled. Next from
            // block 62 shows block 64's icon, and Previous goes back to 62.
            OpenPremium(game, 62);
            Assert.Equal("0", game.Text(BuyOrAdd + "Text_Count"));
            Assert.False(Clickable(game, BuyOrAdd + "Btn_Add"));
            game.Click(BuyOrAdd + "Btn_Next");
            Assert.True(Active(game, BuyOrAdd + "Icons/Icon_64"));
            game.Click(BuyOrAdd + "Btn_Previous");
            Assert.True(Active(game, BuyOrAdd + "Icons/Icon_62"));
            Assert.False(Active(game, BuyOrAdd + "Icons/Icon_64"));

            game.Click(BuyOrAdd + "Btn_Buy");
            // Plus raises the count from 1 to 2, and the price reads 80, so block 62 costs 40
            // each. Buying leaves 100 - 80 = 20 coins and a stock of 2.
            game.Click(BuyBox + "Btn_Plus");
            Assert.Equal("80", game.Text(BuyBox + "Btn_Buy/Text"));
            game.Click(BuyBox + "Btn_Buy");
            Assert.Equal("20", game.Text(Coins));
            Assert.Equal("2", game.Text(BuyOrAdd + "Text_Count"));
            // Add puts the 2 blocks into slot 2, the first free slot, with its Count showing 2,
            // after which Add is disabled again.
            game.Click(BuyOrAdd + "Btn_Add");

            Assert.Equal(62, Slot(2));
            Assert.Equal("2", game.Text(Slots + "2/Count"));
            Assert.False(Clickable(game, BuyOrAdd + "Btn_Add"));
        }
    }

    [Fact]
    public void TheCountStaysWithin1To999AndItsPriceTurnsRedWhenTooDear()
    {
        using (Game game = new Game(coins: 20))
        {
            // Block 87 costs 15 each against 20 coins.
            OpenPremium(game, 87);
            game.Click(BuyOrAdd + "Btn_Buy");
            InputField count = game.Find(Field).GetComponent<InputField>();
            Text price = game.Find(BuyBox + "Btn_Buy/Text").GetComponent<Text>();

            // A typed 0 becomes 1, and an empty value also falls back to 1.
            game.Do("set " + Field + " 0");
            Assert.Equal("1", count.text);
            game.Do("set " + Field + " 3\nset " + Field);
            Assert.Equal("1", count.text);
            Assert.Equal("15", price.text);
            // Minus at 1 keeps 1. The price of 15 fits the 20 coins and stays white.
            game.Do("set " + Field + " -4\nclick " + BuyBox + "Btn_Minus");
            Assert.Equal("1", count.text);
            Assert.Equal("15", price.text);
            Assert.Equal(Color.white, price.color);

            // Plus at 999 keeps 999. The price 999 * 15 = 14985 is more than the 20 coins, so it
            // turns red.
            game.Do("set " + Field + " 999\nclick " + BuyBox + "Btn_Plus");
            Assert.Equal("999", count.text);
            Assert.Equal("14985", price.text);
            Assert.Equal(Color.red, price.color);
        }
    }

    [Fact]
    public void TooFewCoinsForABlockOrASkinOpensTheFreeCoinsBoxAndSpendsNothing()
    {
        using (Game game = new Game(coins: 30))
        {
            // Three of block 87 cost 3 * 15 = 45 against 30 coins, so the free-coins box opens and
            // the stock stays at 0.
            Buy(game, 87, "3");
            Assert.True(Active(game, "Canvas/MsgBox_FreeCoins"));
            Assert.Equal("0", Stock(game, 87));
            game.Click("Canvas/MsgBox_FreeCoins/Btn_Close");

            game.Click(Menu + "Tab_Skins");
            // Skin 2 costs 60 (see the skin test), more than the 30 coins, so it stays locked and
            // no coins are spent.
            game.Click(Characters + "2");
            game.Click(Skins + "Btn_Buy");

            Assert.True(Active(game, "Canvas/MsgBox_FreeCoins"));
            Assert.True(Active(game, Characters + "2/NeedToBuy"));
            Assert.Equal("30", game.Text(Coins));
        }
    }

    [Fact]
    public void APremiumBlockRunningOutEmptiesItsSlotAndPlacesNoMore()
    {
        using (Game game = new Game(coins: 100))
        {
            // One block 60 goes into slot 2. After looking down, the first tap places it at
            // (8,14,10), on top of the grass whose top is at y 13.
            Buy(game, 60, "1");
            game.Click(BuyOrAdd + "Btn_Close");
            game.Click(Menu + "Panel_Buttons/Btn_Close");
            game.Click(Slots + "2");
            game.LookDown();
            game.Tap();
            Assert.Equal("60 1", game.Voxel(8, 14, 10));
            // The second tap has no stock left, so the cell above stays "0 0", slot 2 empties, the
            // stock reads 0 and the select icon hides.
            game.Tap();

            Assert.Equal("0 0", game.Voxel(8, 15, 10));
            Assert.Equal(0, Slot(2));
            Assert.Equal("0", Stock(game, 60));
            Assert.False(Active(game, "Canvas/SelectIcon"));
        }
    }

    [Fact]
    public void BoughtStockItsSlotAndTheCoinsLeftComeBackAfterRestart()
    {
        using (Game game = new Game(coins: 100))
        {
            // Two of block 87 cost 30 of the 100 coins, so 70 coins, the stock and the filled slot
            // should all survive the restart.
            Buy(game, 87, "2");

            game.Restart();

            Assert.Equal(87, Slot(2));
            Assert.Equal("2", game.Text(Slots + "2/Count"));
            Assert.Equal("2", Stock(game, 87));
            Assert.Equal("70", game.Text(Coins));
        }
    }

    [Fact]
    public void BuyingASkinSpendsCoinsUnlocksAndWearsItAndTheSelectionIsKept()
    {
        using (Game game = new Game(coins: 100))
        {
            game.Click(MenuButton);
            game.Click(Menu + "Tab_Skins");
            // Character 1 is the one worn at start, so its box shows Selected. Next moves the box
            // to skin 2, which is priced at 60.
            game.Click(Characters + "1");
            Assert.True(Active(game, Skins + "Btn_Selected"));
            game.Click(Skins + "Btn_Next");
            Assert.Equal("60", game.Text(Skins + "Btn_Buy/Text"));
            // Buying leaves 100 - 60 = 40 coins, unlocks the skin and puts Skin_2 on the
            // third-person mesh at once.
            game.Click(Skins + "Btn_Buy");
            Assert.Equal("40", game.Text(Coins));
            Assert.False(game.Find(Characters + "2/NeedToBuy").activeSelf);
            Assert.Equal("Skin_2", Skin());

            game.Click(Characters + "2");
            Assert.True(Active(game, Skins + "Btn_Selected"));
            // Previous and Select wear Skin_1 again. Skin 2 is owned now, so reopening it shows no
            // Buy button, and Select wears it; the restart must keep it worn.
            game.Click(Skins + "Btn_Previous");
            game.Click(Skins + "Btn_Select");
            Assert.Equal("Skin_1", Skin());
            game.Click(Characters + "2");
            Assert.False(Active(game, Skins + "Btn_Buy"));
            game.Click(Skins + "Btn_Select");

            game.Restart();

            Assert.Equal("Skin_2", Skin());
            Assert.False(game.Find(Characters + "2/NeedToBuy").activeSelf);
        }
    }

    [Fact]
    public void TheGiftOf10To19CoinsDoublesOnceAndCollectedCoinsAreKept()
    {
        using (Game game = new Game())
        {
            game.Click("Canvas/MainPanel/Btn_Gift");
            // The first run of digits in the gift text is taken as the gift, and the timer text
            // must be exactly "Next Gift In N Min" with a single digit N.
            int gift = int.Parse(Regex.Match(game.Text(Gift + "Text_Gift"), @"\d+").Value);
            Assert.InRange(gift, 10, 19);
            string doubled = (gift * 2).ToString();
            int minutes = int.Parse(Regex.Match(game.Text(Gift + "Text_Timer"), @"^Next Gift In (\d) Min$").Groups[1].Value);
            Assert.InRange(minutes, 5, 9);
            Assert.Equal(minutes + " Min", game.Text("Canvas/MainPanel/Btn_Gift/Text"));

            // Double works once and then greys out. Collecting adds twice the gift, for example 13
            // gives "26", to both coin displays.
            game.Click(Gift + "Btn_Double");
            Assert.False(Clickable(game, Gift + "Btn_Double"));
            game.Click(Gift + "Btn_Collect");
            Assert.Equal(doubled, game.Text("Canvas/CoinsInfo/Text_Count"));
            Assert.Equal(doubled, game.Text(Coins));

            game.Restart();

            // After the restart the gift button is still not clickable and the collected coins are
            // kept.
            Assert.False(Clickable(game, "Canvas/MainPanel/Btn_Gift"));
            Assert.Equal(doubled, game.Text(Coins));
        }
    }

    [Fact]
    public void SavedOptionsTakeEffectAndComeBackAtTheNextStart()
    {
        using (Game game = new Game())
        {
            game.Click(MenuButton);
            game.Click(Menu + "Panel_Buttons/Btn_Options");
            Assert.False(Clickable(game, Options + "Toggle_InverseRotation/Btn_On"));
            // Clicks each listed toggle button once. The test checks the resulting saved values
            // only after the restart.
            foreach (string toggle in new[] { "Sound/Btn_On", "Flying/Btn_Off", "Notifications/Btn_On", "ThirdPerson/Btn_Off", "InverseRotation/Btn_On" })
                game.Click(Options + "Toggle_" + toggle);
            game.Do("set " + Options + "Slider_Sensitivity 2\nset " + Options + "Slider_WorldSize 2\nset " + Options + "Slider_Time 0.25");
            // The time slider applies the time of day at once, before Save is pressed.
            Assert.Equal(0.25f, game.Find("DayNightCycle").GetComponent<DayNightCycle>().currentTimeOfDay, 3);
            game.Click(Options + "Btn_Save");
            game.Click(Menu + "Panel_Buttons/Btn_Close");
            Transform camera = game.Find("Player/TPSCamera").transform;
            float turn = camera.eulerAngles.y;
            // Measures the yaw from one Drag, which must exceed 10 degrees; after the restart the
            // same drag must turn by the same amount within 1 degree.
            game.Do(Drag);
            turn = camera.eulerAngles.y - turn;
            Assert.True(turn > 10);

            game.Restart();

            // After the restart, sound, push and inverse rotation read off, flying reads on, and
            // the third-person camera is active.
            Assert.False(Global.bAudioOn || Engine.m_CanSendPush || Global.bInverseRotation);
            Assert.True(Global.playerController.bCanFly);
            Assert.True(Active(game, "Player/TPSCamera"));
            // Reading something other than "none" at x 40 shows that the cell lies inside the
            // world once the saved world size of 2 is in effect.
            Assert.NotEqual("none", game.Voxel(40, 13, 8));
            camera = game.Find("Player/TPSCamera").transform;
            float start = camera.eulerAngles.y;
            game.Do(Drag);
            Assert.Equal(turn, camera.eulerAngles.y - start, 1);
        }
    }
}
