/*
 * Checks walking, jumping, swimming, flying, look dragging and the camera modes by sending keys,
 * touches, mouse input and timed runs through a Game, then reading the player's transform, its
 * cameras and controller fields. Each test starts a default Game on flat grass, where the camera
 * stands at y 15, unless it asks for another terrain type. Option changes go through the real
 * options panel and its Save button, so they stay in the save folder across a restart. Because
 * engine statics are shared, a test that sets a global flag puts it back in a finally block.
 */
using UnityEngine;
using Xunit;

public class MovementTests
{
    static Transform Player
    {
        get { return Global.playerController.transform; }
    }

    /// <summary>
    /// Opens the options, runs the commands there, saves and closes the menu.
    /// </summary>
    static void Options(Game game, string commands)
    {
        // The given commands run between opening the options and pressing Save, so Save stores
        // them before the menu closes.
        game.Do("click Canvas/MainPanel/Btn_Menu\nclick Canvas/MenuPanel/Panel_Buttons/Btn_Options\n" + commands);
        game.Do("click Canvas/OptionsPanel/Btn_Save\nclick Canvas/MenuPanel/Panel_Buttons/Btn_Close");
    }

    static void Drag(Game game, int dx, int dy)
    {
        // One moved event carries the whole offset: 128 pixels across yields 15 degrees of yaw
        // times the sensitivity, and 96 pixels vertically 20 degrees of pitch.
        game.Do(string.Format("touch 1 began 640 360\ntouch 1 moved {0} {1}\ntouch 1 ended {0} {1}", 640 + dx, 360 + dy));
    }

    [Fact]
    public void KeysAndJoystickWalkJumpAndLand()
    {
        using (Game game = new Game())
        {
            // Holding W for 1 s brings z to 12..12.3. A 0.3 s jump lifts y above 15.5, and 1 s
            // later the player is back down at y 14.35..14.45.
            game.Do("key W down\nrun 1\nkey W up");
            Assert.InRange(Player.position.z, 12f, 12.3f);

            game.Do("key Space down\nrun 0.3\nkey Space up");
            Assert.True(Player.position.y > 15.5f);
            game.Do("run 1");
            Assert.InRange(Player.position.y, 14.35f, 14.45f);

            // Touch 2 at (150,150) pushed 100 pixels to the right for 1 s works as the joystick
            // and brings x to 10.8..11.3.
            game.Do("touch 2 began 150 150\ntouch 2 moved 250 150\nrun 1\ntouch 2 ended 250 150");
            Assert.InRange(Player.position.x, 10.8f, 11.3f);
        }
    }

    [Fact]
    public void ForwardIntoALadderClimbsOverTheBlockBehindIt()
    {
        using (Game game = new Game())
        {
            // The first tap places block 1 ahead. The ladder, 72, then goes at (8,14,9), and
            // walking into it for 1 s must carry the player past z 10.5, over that block.
            game.Hold(1);
            game.LookDown();
            game.Tap();
            game.Hold(72);
            game.Tap();
            Assert.Equal("72 1", game.Voxel(8, 14, 9));

            game.Do("key W down\nrun 1\nkey W up");

            Assert.True(Player.position.z > 10.5f);
        }
    }

    [Fact]
    public void FlyingMovesAlongTheViewWithoutGravityUpToTheHeightLimit()
    {
        using (Game game = new Game())
        {
            // Clicking Flying's Off button turns flying on, as the options test shows with bCanFly
            // true. A 160 pixel drag pitches the view, 1 s of W climbs to y 17..17.3, and the idle
            // second after it shows no fall.
            Options(game, "click Canvas/OptionsPanel/Toggle_Flying/Btn_Off");
            Drag(game, 0, 160);
            game.Do("key W down\nrun 1\nkey W up\nrun 1");
            Assert.InRange(Player.position.y, 17f, 17.3f);
            Assert.InRange(Player.position.z, 10.9f, 11.3f);

            // Two further drags to the pitch limit and 16 s of W climb to the height limit at y
            // 64.5..65.5.
            Drag(game, 0, 340);
            game.Do("key W down\nrun 16");
            Assert.InRange(Player.position.y, 64.5f, 65.5f);
        }
    }

    [Fact]
    public void InTheSeaSpaceSwimsUpFartherThanAJump()
    {
        // Terrain type 0 starts the player with the water effect showing. Holding Space for 0.5 s
        // must lift the player more than 2.3, which the test name compares with a jump.
        using (Game game = new Game(0))
        {
            Assert.True(game.Find("Canvas/WaterEffect").activeSelf);
            float y = Player.position.y;

            game.Do("key Space down\nrun 0.5");

            Assert.True(Player.position.y - y > 2.3f);
        }
    }

    [Fact]
    public void DraggingTurnsTheBodyAndPitchesTheCameraUpTo80Degrees()
    {
        using (Game game = new Game())
        {
            Transform camera = Global.playerController.firstPerson.camera.transform;
            float sensitivity = game.Find("Canvas/OptionsPanel/Slider_Sensitivity").GetComponent<UnityEngine.UI.Slider>().value;
            Drag(game, 128, -96);
            // With sensitivity s, Drag(128,-96) gives a yaw of 15*s and a camera pitch of 20*s.
            Assert.Equal(15 * sensitivity, Player.eulerAngles.y, 0.01f);
            Assert.Equal(20 * sensitivity, camera.localEulerAngles.x, 0.01f);

            // Two 340 pixel drags hit the pitch clamp; -80 degrees reads back as the local Euler
            // angle 360 - 80 = 280.
            Drag(game, 0, 340);
            Drag(game, 0, 340);

            Assert.Equal(280, camera.localEulerAngles.x, 1);
        }
    }

    [Fact]
    public void WhereTheEditorTestIsSetAMouseDragTurnsTheBody()
    {
        using (Game game = new Game())
        {
            float sensitivity = game.Find("Canvas/OptionsPanel/Slider_Sensitivity").GetComponent<UnityEngine.UI.Slider>().value;
            // The flag is reset in finally because every test shares it. With the flag set, a
            // mouse press, a 128 pixel move and a release, one frame each, give the same yaw as a
            // touch drag.
            Global.bEditorTest = true;
            try
            {
                Input.SetMousePosition(new Vector3(640, 360));
                Input.SetMouseButton(0, true);
                Host.Frame();
                Input.SetMousePosition(new Vector3(768, 360));
                Host.Frame();
                Input.SetMouseButton(0, false);
                Host.Frame();
            }
            finally
            {
                Global.bEditorTest = false;
            }

            Assert.Equal(15 * sensitivity, Player.eulerAngles.y, 0.01f);
        }
    }

    [Fact]
    public void SavedSensitivityTurnsFasterAlsoAfterARestart()
    {
        using (Game game = new Game())
        {
            // At sensitivity 2, a 128 pixel drag turns 15 * 2 = 30 degrees. After the restart the
            // yaw is read first, so only the new drag's turn is compared.
            Options(game, "set Canvas/OptionsPanel/Slider_Sensitivity 2");
            Drag(game, 128, 0);
            Assert.Equal(30, Player.eulerAngles.y, 1);

            game.Restart();
            float yaw = Player.eulerAngles.y;
            Drag(game, 128, 0);

            Assert.Equal(30, Player.eulerAngles.y - yaw, 1);
        }
    }

    [Fact]
    public void InverseRotationFlipsTheThirdPersonPitch()
    {
        using (Game game = new Game())
        {
            Options(game, "click Canvas/OptionsPanel/Toggle_ThirdPerson/Btn_Off");
            Transform camera = Global.playerController.thirdPerson.camera.transform;
            float y = camera.position.y;
            // In third person, a 100 pixel drag lowers the camera by more than 0.5; with inverse
            // rotation on, the same drag raises it by as much.
            Drag(game, 0, 100);
            Assert.True(camera.position.y < y - 0.5f);

            Options(game, "click Canvas/OptionsPanel/Toggle_InverseRotation/Btn_On");
            y = camera.position.y;
            Drag(game, 0, 100);

            Assert.True(camera.position.y > y + 0.5f);
        }
    }

    [Fact]
    public void ThirdPersonSwitchesCamerasModelHeldItemAndRangeAndPlaysIdles()
    {
        using (Game game = new Game())
        {
            PlayerController player = Global.playerController;
            Options(game, "click Canvas/OptionsPanel/Toggle_ThirdPerson/Btn_Off");
            // Third person makes its camera the main one, shows the character, moves the held
            // block to the third-person point and sets the range to 9. The 22.5 s wait must leave
            // an idle animation id between 1 and 6.
            Assert.Equal(player.thirdPerson.camera, Camera.main.gameObject);
            Assert.True(player.thirdPerson.character.activeSelf);
            Assert.Equal(player.thirdPerson.inventoryPoint, player.m_BlockInventory.transform.parent);
            Assert.Equal(9, player.cameraEventsSender.Range);
            game.Do("run 22.5");
            Assert.InRange(player.thirdPerson.animator.GetInteger("Idle_ID"), 1, 6);

            Options(game, "click Canvas/OptionsPanel/Toggle_ThirdPerson/Btn_On");

            // Back in first person the camera, the hidden model, the held item's parent and the
            // range of 6 all return.
            Assert.Equal(player.firstPerson.camera, Camera.main.gameObject);
            Assert.False(player.thirdPerson.character.activeSelf);
            Assert.Equal(player.firstPerson.inventoryPoint, player.m_BlockInventory.transform.parent);
            Assert.Equal(6, player.cameraEventsSender.Range);
        }
    }
}
