/*
 * Plays the bonus level end to end through the UI: the start from the main panel's button, the
 * wave and reward texts, killing the enemy by turning the view and holding the sword, the result
 * box, and the return to the saved world with its cooldown. Play shortens the level by writing the
 * live BonusLevel_Controller's ranges before the click, and Until polls a condition while running
 * the game in 0.1 s steps. Most checks read UI text through Game.Text, and tests that place a
 * block first use that block to tell whether the saved world came back.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BonusTests
{
    /// <summary>
    /// Plays the bonus level from its button, shortened in the live controller's inspector to the
    /// given waves, the first of one enemy, which appear at the world origin. Checks the message
    /// and runs until the first wave starts.
    /// </summary>
    static void Play(Game game, int waves)
    {
        BonusLevel_Controller bonus = Global.bonusLevelController;
        // Each range is written as (n, n + 1), e.g. waves 2 gives (2, 3), and the checks below
        // expect exactly n waves.
        bonus.waveRange = new Vector2(waves, waves + 1);
        bonus.enemyCountRange = new Vector2(1, 2);
        bonus.spawnRange = new Vector2(0, 1);
        game.Click("Canvas/MainPanel/Btn_BonusLevel");
        Assert.Equal("Survive " + waves + " waves\nand get reward", game.Text("Canvas/MsgBox_BonusLevel/Text_Info"));
        // The reward is 20 coins a wave, so one wave reads X 20.
        Assert.Equal("X " + 20 * waves, game.Text("Canvas/MsgBox_BonusLevel/Text_CoinCount"));
        game.Click("Canvas/MsgBox_BonusLevel/Btn_Play");
        Assert.True(Until(game, () => game.Text("Canvas/BonusLevelPanel/Text_WaveInfo") == "Wave 1", 15), "no \"Wave 1\" shown");
        Assert.Equal("Waves 0/" + waves, game.Text("Canvas/BonusLevelPanel/Text_Waves"));
    }

    static bool Until(Game game, System.Func<bool> done, float seconds)
    {
        // Runs in 0.1 s steps until done holds or the time is used up, e.g. 15 s allows about 150
        // steps; a final call to done decides the result, so a condition met in the last step
        // still counts.
        for (float t = 0; t < seconds && !done(); t += 0.1f)
            game.Do("run 0.1");
        return done();
    }

    /// <summary>
    /// Waits for the enemy, drags a finger until the view faces it about 40 degrees down, and keeps
    /// the sword still on it until it is gone.
    /// </summary>
    static void Kill(Game game)
    {
        game.Do("run 6");
        Transform player = Global.playerController.transform, view = Camera.main.transform;
        Vector3 to = Object.FindObjectOfType<Animal_Enemy_AI>().transform.position - player.position;
        // Atan2(x, z) gives the heading around y with 0 along +z, as eulerAngles.y measures it,
        // e.g. an enemy straight along +x gives 90.
        float yaw = (float)System.Math.Atan2(to.x, to.z) * Mathf.Rad2Deg, turn;
        int x = 640, y = 360;
        game.Do("touch 1 began 640 360");
        // turn is the heading difference wrapped into -180..180: yaw -170 with the player at 170
        // gives Repeat(-160, 360) - 180 = 20, a 20 degree turn instead of 340 the other way. Each
        // step moves the finger 20 pixels toward it, until within 3 degrees or after 99 steps.
        for (int i = 0; i < 99 && Mathf.Abs(turn = Mathf.Repeat(yaw - player.eulerAngles.y + 180, 360) - 180) > 3; i++)
            game.Do("touch 1 moved " + (x += turn > 0 ? 20 : -20) + " " + y);
        // eulerAngles.x runs 0..360, so it is wrapped the same way; the finger moves up 20 pixels
        // a step until the view pitches at least 40 degrees down.
        for (int i = 0; i < 99 && Mathf.Repeat(view.eulerAngles.x + 180, 360) - 180 < 40; i++)
            game.Do("touch 1 moved " + x + " " + (y -= 20));
        // The look finger is lifted, then touch 2 is held at the centre for the sword and stays
        // held through Until's runs until the enemy is gone.
        game.Do("touch 1 ended " + x + " " + y + "\ntouch 2 began 640 360\nrun 0.2\ntouch 2 stationary 640 360");
        Assert.True(Until(game, () => Object.FindObjectOfType<Animal_Enemy_AI>() == null, 5));
        game.Do("touch 2 ended 640 360");
    }

    [Fact]
    public void SurvivingTheWavesPaysTheRewardAndLeavingReturnsToTheSavedWorld()
    {
        using (Game game = new Game())
        {
            game.Hold(1);
            game.LookDown();
            game.Tap();
            Play(game, 1);
            Kill(game);
            Assert.Equal("Waves 1/1", game.Text("Canvas/BonusLevelPanel/Text_Waves"));
            Assert.NotNull(Object.FindObjectOfType<Coin_Controller>());
            // Walking forward 0.3 s picks up the dropped coin, and the coin count shows 1.
            game.Do("key W down\nrun 0.3\nkey W up");
            Assert.Null(Object.FindObjectOfType<Coin_Controller>());
            Assert.Equal("1", game.Text("Canvas/MainPanel/Text_Coins"));

            // After 30 s the result box shows 1 collected plus the 20 reward for one wave, 21 in
            // all.
            game.Do("run 30");
            Assert.Equal("Achievement Completed!", game.Text("Canvas/MsgBox_BonusLevelResult/Text_Title"));
            Assert.Equal("- 1", game.Text("Canvas/MsgBox_BonusLevelResult/Text_Collected/Text_Count"));
            Assert.Equal("- 20", game.Text("Canvas/MsgBox_BonusLevelResult/Text_Bonus/Text_Count"));
            Assert.Equal("21", game.Text("Canvas/MainPanel/Text_Coins"));

            game.Click("Canvas/MsgBox_BonusLevelResult/Btn_Leave");
            game.Do("run 8");
            Assert.Equal("1 1", game.Voxel(8, 14, 10));
            Assert.Equal("21", game.Text("Canvas/MainPanel/Text_Coins"));
            Assert.False(game.Find("Canvas/BonusLevelPanel").activeSelf);
            // Only the World folder is left under Worlds, so the bonus level kept no saved world
            // of its own.
            Assert.Equal("World", Path.GetFileName(Assert.Single(Directory.GetDirectories(game.Folder + "/Worlds"))));
            game.Restart();
            Assert.Equal("21", game.Text("Canvas/MainPanel/Text_Coins"));
        }
    }

    [Fact]
    public void ClearingAWaveBeforeTheLastCountsItAndBringsTheNext()
    {
        using (Game game = new Game())
        {
            Play(game, 2);
            Kill(game);
            Assert.Equal("Waves 1/2", game.Text("Canvas/BonusLevelPanel/Text_Waves"));
            // A countdown shows between waves and has to reach 10 within 3 s. Setting the spawn
            // range to 14 then places the second wave's enemy 13 to 15 from the origin in x and z,
            // and it must not exist yet when Wave 2 is shown.
            Assert.True(Until(game, () => game.Text("Canvas/BonusLevelPanel/Text_WaveInfo") == "10", 3));
            Global.bonusLevelController.spawnRange = new Vector2(14, 14);
            Assert.True(Until(game, () => game.Text("Canvas/BonusLevelPanel/Text_WaveInfo") == "Wave 2", 12));
            Assert.Null(Object.FindObjectOfType<Animal_Enemy_AI>());
            Assert.True(Until(game, () => Object.FindObjectOfType<Animal_Enemy_AI>() != null, 3));
            Vector3 enemy = Object.FindObjectOfType<Animal_Enemy_AI>().transform.position;
            Assert.InRange(new Vector2(enemy.x, enemy.z).magnitude, 13, 15);
            Assert.False(game.Find("Canvas/MsgBox_BonusLevelResult").activeSelf);
        }
    }

    [Fact]
    public void EnemyAttacksLowerTheHealthBarUntilDeathShowsTheFailure()
    {
        using (Game game = new Game())
        {
            Play(game, 1);
            // Left alone, the enemy attacks: the heart's fill drops below 1 within 10 s and the
            // damage indicator turns to 290..330 degrees around z.
            Assert.True(Until(game, () => game.Find("Canvas/BonusLevelPanel/Img_Heart").GetComponent<Image>().fillAmount < 1, 10));
            Assert.InRange(game.Find("Canvas/DamageEffect/Indicator").transform.eulerAngles.z, 290, 330);
            Assert.False(game.Find("Canvas/MsgBox_BonusLevelResult").activeSelf);

            game.Do("run 25");
            Assert.Equal(0, game.Find("Canvas/BonusLevelPanel/Img_Heart").GetComponent<Image>().fillAmount);
            Assert.Equal("Achievement Faild!", game.Text("Canvas/MsgBox_BonusLevelResult/Text_Title"));
            // Death pays no bonus and counts no wave.
            Assert.Equal("- 0", game.Text("Canvas/MsgBox_BonusLevelResult/Text_Bonus/Text_Count"));
            Assert.Equal("Waves 0/1", game.Text("Canvas/BonusLevelPanel/Text_Waves"));
        }
    }

    [Fact]
    public void PausingOrLeavingTheBonusLevelKeepsTheSavedWorldAndTheCooldown()
    {
        using (Game game = new Game())
        {
            game.Hold(1);
            game.LookDown();
            game.Tap();
            Play(game, 1);
            game.Do("pause\nresume");
            game.Click("Canvas/BonusLevelPanel/Btn_Leave");
            game.Do("run 10");
            Assert.Null(Object.FindObjectOfType<Animal_Enemy_AI>());
            Assert.Equal("1 1", game.Voxel(8, 14, 10));
            Assert.StartsWith("1,", File.ReadAllText(game.Folder + "/Worlds/World/World.pix"));
            string timer = game.Text("Canvas/MainPanel/Btn_BonusLevel/Text");
            // Leaving starts the cooldown, shown in whole minutes from 15 to 29 with the button
            // disabled; after Restart the same text has to come back.
            Assert.Matches("^(1[5-9]|2[0-9]) Min$", timer);
            Assert.False(game.Find("Canvas/MainPanel/Btn_BonusLevel").GetComponent<Button>().interactable);

            game.Restart();

            Assert.Equal(timer, game.Text("Canvas/MainPanel/Btn_BonusLevel/Text"));
            Assert.Equal("1 1", game.Voxel(8, 14, 10));
        }
    }

    [Fact]
    public void PlayingAgainAfterTheCooldownStartsAtWaveOne()
    {
        using (Game game = new Game())
        {
            Play(game, 1);
            // As if the cooldown's minutes had passed on the clock by the time the world is back.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("BonusTakeTime", System.DateTime.Now.ToString());
            game.Click("Canvas/BonusLevelPanel/Btn_Leave");
            game.Do("run 8");

            // The second Play repeats every check, so it passes only if the level starts again
            // with Wave 1 and Waves 0/1.
            Play(game, 1);
        }
    }
}
