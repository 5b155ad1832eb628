/*
 * Checks the visual effects around the world: the time-of-day slider driving the sun light, its
 * icon and the sky; the sun fading as it sets; clouds following a player who walks far; the fps
 * text; which chunks are rendered; short-lived particles; and the menu link written to the
 * console. The Game-based tests drive the game with Game.Do scripts and read live components found
 * by name. The last two tests check the HSBColor helper's conversions and hue interpolation on
 * their own, without a Game.
 */
using System;
using System.IO;
using TelsaVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectTests
{
    /// <summary>
    /// Whether the chunk holding (8, 8, z) has its renderer on; x and y are fixed, so only z picks
    /// the chunk.
    /// </summary>
    static bool Shown(float z)
    {
        return Engine.PositionToChunk(new Vector3(8, 8, z)).GetComponent<MeshRenderer>().enabled;
    }

    [Fact]
    public void TimeOfDaySetsSunLightIconAndSkyAndAPauseKeepsIt()
    {
        using (Game game = new Game())
        {
            DayNightCycle cycle = GameObject.Find("DayNightCycle").GetComponent<DayNightCycle>();
            Image icon = game.Find("Canvas/MainPanel/Img_Sun").GetComponent<Image>();
            game.Do("click Canvas/MainPanel/Btn_Menu\nclick Canvas/MenuPanel/Panel_Buttons/Btn_Options");
            game.Do("set Canvas/OptionsPanel/Slider_Time 0.5");
            // At 0.5 the sun is at full strength, with the icon full and white.
            Assert.True(icon.fillAmount == 1 && cycle.sunLight.intensity == 1 && icon.color == Color.white);
            Assert.Equal(1, cycle.trSun.forward.y, 2);

            game.Do("set Canvas/OptionsPanel/Slider_Time 0.27");
            // At 0.27 the icon fill and the light intensity are both 0.5, and the icon turns warm
            // (red 1, blue below 0.5).
            Assert.Equal(0.5, icon.fillAmount, 2);
            Assert.Equal(0.5, cycle.sunLight.intensity, 2);
            Assert.True(icon.color.r == 1 && icon.color.b < 0.5f);
            Assert.Equal(0.13, cycle.trSun.forward.y, 2);

            game.Do("set Canvas/OptionsPanel/Slider_Time 0.8\npause");
            Assert.True(icon.fillAmount == 0 && cycle.sunLight.intensity == 0);
            Assert.Equal(1.3, cycle.m_RendererSkyDome.sharedMaterial.mainTextureOffset.x, 2);

            // The time 0.8 was set and then paused; the restarted cycle reads 0.8..0.82, so that
            // time was kept.
            game.Restart();
            Assert.InRange(GameObject.Find("DayNightCycle").GetComponent<DayNightCycle>().currentTimeOfDay, 0.8f, 0.82f);
        }
    }

    [Fact]
    public void SunLightFadesOutAsItSets()
    {
        using (Game game = new Game())
        {
            Light light = GameObject.Find("Sun").GetComponent<Light>();
            game.Do("run 80");
            // After 80 s the light is still full; 14 s later it has faded to 0.
            Assert.Equal(1, light.intensity);

            game.Do("run 14");

            Assert.Equal(0, light.intensity);
        }
    }

    [Fact]
    public void CloudGroupsWrapAroundAPlayerWhoWalksFar()
    {
        using (Game game = new Game())
        {
            Transform clouds = GameObject.Find("Clouds").transform;

            game.Do("key W down\nrun 30\nkey W up\nrun 1");

            float z = Global.playerController.transform.position.z;
            // Holding W for 30 s carries the player past z 125; the four cloud groups then have to
            // lie within 205 of the player's z, the first at z 308.
            Assert.True(z > 125);
            for (int i = 0; i < 4; i++)
                Assert.InRange(clouds.GetChild(i).position.z - z, -205, 205);
            Assert.Equal(308, clouds.GetChild(0).position.z, 1);
        }
    }

    [Fact]
    public void FrameRateTextShowsTheSmoothedFps()
    {
        using (Game game = new Game())
        {
            Assert.Equal("30 fps", game.Text("Canvas/MainPanel/Text_FPS"));
            try
            {
                // Host.FrameStep is static, so finally puts back the 1/30 step that gives the 30
                // fps the other tests see. One short run moves the smoothed value only from 30 to
                // 32, and 2 s let it reach 60.
                Host.FrameStep = 1f / 60;
                game.Do("run 0.01");
                Assert.Equal("32 fps", game.Text("Canvas/MainPanel/Text_FPS"));
                game.Do("run 2");
                Assert.Equal("60 fps", game.Text("Canvas/MainPanel/Text_FPS"));
            }
            finally
            {
                Host.FrameStep = 1f / 30;
            }
        }
    }

    [Fact]
    public void OnlyChunksInsideTheEnablerAreShown()
    {
        using (Game game = new Game())
        {
            // World size 3 is saved through the options panel before walking; after 6.5 s forward,
            // the chunks at z 8 and 72 are shown and those at z 88 and -8 are not.
            game.Do("click Canvas/MainPanel/Btn_Menu\nclick Canvas/MenuPanel/Panel_Buttons/Btn_Options\nset Canvas/OptionsPanel/Slider_WorldSize 3");
            game.Do("click Canvas/OptionsPanel/Btn_Save\nclick Canvas/MenuPanel/Panel_Buttons/Btn_Close");

            game.Do("key W down\nrun 6.5\nkey W up");

            Assert.True(Shown(8) && Shown(72));
            Assert.False(Shown(88));
            Assert.False(Shown(-8));
        }
    }

    [Fact]
    public void EffectsDestroyThemselvesAndMoreGamesOpensTheLink()
    {
        using (Game game = new Game())
        {
            game.Hold(1);
            game.LookDown();
            // A quick tap with block 1 leaves a particle effect, which removes itself within the
            // next second.
            game.Do("touch 1 began 640 360\ntouch 1 ended 640 360\nrun 0.3");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<Particle_Controller>());
            game.Do("run 1");
            Assert.Null(UnityEngine.Object.FindObjectOfType<Particle_Controller>());

            // Console output is captured to catch the OpenURL line the More Games button produces,
            // and restored in finally so later output still reaches the console.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                game.Do("click Canvas/MainPanel/Btn_Menu\nclick Canvas/MenuPanel/Panel_Buttons/Btn_MoreGames");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("OpenURL: https://example.com/more-games", log.ToString());
        }
    }

    [Fact]
    public void ColourHelperConvertsEveryHueToHsbAndBack()
    {
        HSBColor pink = new HSBColor(new Color(0.8f, 0.4f, 0.4f, 0.5f));
        // Brightness is the largest channel, 0.8; saturation is (0.8 - 0.4) / 0.8 = 0.5; hue is 0
        // since red leads and green equals blue; alpha passes through.
        Assert.True(pink.h == 0 && pink.s == 0.5f && pink.b == 0.8f && pink.a == 0.5f);
        Assert.Equal(1 / 3f, HSBColor.FromColor(Color.green).h, 4);
        // One colour from each sixth of the hue circle plus grey and black, each converted to HSB
        // and back to within 0.001 summed over r, g and b.
        Color[] colours = { new Color(1, 0.5f, 0), new Color(0.5f, 1, 0), new Color(0, 1, 0.5f), new Color(0, 0.5f, 1), new Color(0.5f, 0, 1), new Color(1, 0, 0.5f), new Color(0.3f, 0.3f, 0.3f), Color.black };
        foreach (Color colour in colours)
        {
            Color back = new HSBColor(colour).ToColor();
            Assert.True(Mathf.Abs(back.r - colour.r) + Mathf.Abs(back.g - colour.g) + Mathf.Abs(back.b - colour.b) < 0.001f, colour + " came back as " + back);
        }
    }

    [Fact]
    public void ColourLerpTakesTheShortWayAndIgnoresTheHueOfBlackAndGrey()
    {
        HSBColor red = new HSBColor(0.95f, 1, 1), orange = new HSBColor(0.15f, 1, 1);
        // 0.95 and 0.15 lie 0.2 apart across 1, so the midpoint is 0.95 + 0.1 = 1.05, wrapped to
        // 0.05 rather than 0.55.
        Assert.Equal(0.05, HSBColor.Lerp(red, orange, 0.5f).h, 4);

        HSBColor fromBlack = HSBColor.Lerp(new HSBColor(0.5f, 0, 0), orange, 0.25f);
        // Black (b 0) gives neither hue nor saturation, so both come from orange, while brightness
        // lerps from 0 to 1 and gives 0.25.
        Assert.True(fromBlack.h == 0.15f && fromBlack.s == 1 && fromBlack.b == 0.25f);

        HSBColor fromGrey = HSBColor.Lerp(new HSBColor(0.5f, 0, 1), orange, 0.25f);
        // Grey (s 0) gives up only its hue: saturation lerps from 0 to 1 and gives 0.25, and
        // brightness stays 1.
        Assert.True(fromGrey.h == 0.15f && fromGrey.s == 0.25f && fromGrey.b == 1);
    }
}
