/*
 * Starts the example's scene for a test, as a fresh app process in a save folder of its own, and
 * drives it with the example's typed commands. Tests share the engine's statics, so they run one
 * at a time.
 */
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using TelsaVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "telsavel-tests", Guid.NewGuid().ToString("N"));
    readonly TextWriter m_Console = Console.Out;
    readonly StringWriter m_Log = new StringWriter();
    readonly Action m_Inspector;

    /// <summary>
    /// A small world (spawn distance 1) of the given terrain type: 1 is flat grass with its top at
    /// y 13, so the player stands with the camera at y 15. Coins are the player's saved coins; the
    /// inspector changes the built scene before it wakes, as the editor's inspector would.
    /// </summary>
    public Game(int terrainType = 1, int coins = 0, Action inspector = null)
    {
        m_Inspector = inspector;
        Console.SetOut(m_Log);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Folder);
        Engine.TerrainType = terrainType;
        PlayerPrefs.SetInt("WorldSize", 1);
        ObscuredPrefs.SetInt("Coins", coins);
        Start();
    }

    /// <summary>
    /// Starts the app and runs until the loading screen has gone.
    /// </summary>
    public void Start(Global.LoadType loadType = Global.LoadType.None, float seconds = 8)
    {
        Host.Reset();
        Global.loadType = loadType;
        UnityEngine.Random.InitState(7);
        Host.Load(() =>
        {
            Scene.Build();
            if (m_Inspector != null)
                m_Inspector();
        });
        Host.Run(seconds);
    }

    /// <summary>
    /// Closes the app and starts it again from its saves.
    /// </summary>
    public void Restart()
    {
        Commands.Execute("quit");
        Start();
    }

    public void Do(string script)
    {
        foreach (string line in script.Split('\n'))
            Assert.True(Commands.Execute(line));
    }

    /// <summary>
    /// Drags a finger down the screen, so the camera looks at the ground about two blocks ahead.
    /// </summary>
    public void LookDown()
    {
        Do("touch 1 began 640 360\ntouch 1 moved 640 200\ntouch 1 ended 640 200");
    }

    public void Tap()
    {
        Do("touch 1 began 640 360\ntouch 1 ended 640 360\nrun 0.5");
    }

    /// <summary>
    /// Puts a block of the block menu on the first free hotbar slot and holds it.
    /// </summary>
    public void Hold(int id)
    {
        int slot = Array.FindIndex(Global.uiController.inventoryBlocks, s => s.blockIndex == 0) + 1;
        Do("click Canvas/MainPanel/Btn_Menu\nclick Canvas/MenuPanel/Scroll_Blocks/ScrollableList/Btn_Block_" + id);
        Do("click Canvas/MenuPanel/Panel_Buttons/Btn_Close\nclick Canvas/InventoryButtons/Slot_" + slot);
    }

    public void Click(string path)
    {
        Do("click " + path);
    }

    public string Voxel(float x, float y, float z)
    {
        return Commands.Voxel(new Vector3(x, y, z));
    }

    public GameObject Find(string path)
    {
        return Commands.Find(path);
    }

    public string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    /// <summary>
    /// Ends the app; an exception that the player loop caught and logged fails the test.
    /// </summary>
    public void Dispose()
    {
        Host.Reset();
        Console.SetOut(m_Console);
        Directory.Delete(Folder, true);
        Assert.DoesNotContain("Error:", m_Log.ToString());
    }
}
