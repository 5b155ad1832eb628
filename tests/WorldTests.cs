/*
 * Runs the game world end to end through a Game harness that each test disposes with a using
 * block. Each test drives keys, taps and UI clicks, either through text commands or through helper
 * calls. It then checks the static Engine, ChunkManager and Global state, the on-screen texts, and
 * the files written to disk. ChunkAt turns a world position into the loaded Chunk there, so tests
 * can assert both presence and absence.
 */
using System.IO;
using TelsaVel;
using UnityEngine;
using Xunit;

public class WorldTests
{
    static Chunk ChunkAt(float x, float y, float z)
    {
        // When no chunk object covers the position this returns null instead of throwing, which
        // lets callers assert that a region is unloaded.
        GameObject chunk = Engine.PositionToChunk(new Vector3(x, y, z));
        return chunk != null ? chunk.GetComponent<Chunk>() : null;
    }

    [Fact]
    public void StartShowsLoadingThenGeneratesChunksWithMeshesAndColliders()
    {
        using (Game game = new Game(terrainType: 0))
        {
            game.Start(Global.LoadType.None, 1);
            // Checked straight after Start and before any run command, so the loading screen must
            // already be up before generation proceeds.
            Assert.True(game.Find("Canvas/LoadingScreen").activeSelf);

            game.Do("run 7");

            Assert.False(game.Find("Canvas/LoadingScreen").activeSelf);
            Assert.True(Engine.Initialized && ChunkManager.Initialized);
            Assert.Equal("140 0", game.Voxel(20, 0, -10));
            Chunk chunk = ChunkAt(8, 8, 8);
            Assert.NotEmpty(chunk.GetComponent<MeshFilter>().mesh.vertices);
            Assert.NotEmpty(chunk.GetComponent<MeshCollider>().sharedMesh.triangles);
            Assert.True(Global.playerController.transform.position.y < 30);
        }
    }

    [Fact]
    public void ChunksFollowThePlayer()
    {
        using (Game game = new Game())
        {
            Assert.NotNull(ChunkAt(8, 8, -8));
            // Both sides are checked before and after moving. Once the player passes z 24, the
            // chunk at z 40 must be loaded and the one at z -8 dropped, which covers loading ahead
            // and unloading behind.
            Assert.Null(ChunkAt(8, 8, 40));

            game.Do("key W down\nrun 7\nkey W up");

            Assert.True(Global.playerController.transform.position.z > 24);
            Assert.NotNull(ChunkAt(8, 8, 40));
            Assert.Null(ChunkAt(8, 8, -8));
        }
    }

    [Fact]
    public void RestartBringsBackTheWorldPlayerAndHotbar()
    {
        using (Game game = new Game())
        {
            game.Do("key D down\nrun 1\nkey D up");
            // Captured before Restart so that x can be compared afterwards to one decimal place,
            // the precision argument 1 below.
            Vector3 position = Global.playerController.transform.position;
            game.Hold(1);
            game.LookDown();
            game.Tap();
            game.Click("Canvas/MainPanel/Btn_Menu");
            // The three ids are clicked in this order and must reappear in the same order in
            // hotbar slots three to five.
            foreach (int id in new[] { 95, 4, 100 })
                game.Click("Canvas/MenuPanel/Scroll_Blocks/ScrollableList/Btn_Block_" + id);

            game.Restart();

            Assert.Equal("1 1", game.Voxel(Mathf.Round(position.x), 14, 10));
            Assert.Equal(position.x, Global.playerController.transform.position.x, 1);
            // The range [..6] compares only the first six slots of the converted inventory, so any
            // later slots are ignored.
            Assert.Equal(new[] { 156, 1, 95, 4, 100, 0 }, System.Array.ConvertAll(Global.uiController.inventoryBlocks, slot => slot.blockIndex)[..6]);
        }
    }

    [Fact]
    public void PausingSavesTheWorldFiles()
    {
        using (Game game = new Game())
        {
            // Each name is appended directly to WorldPath, so the check only finds the files if
            // WorldPath ends with a separator.
            game.Do("pause");

            foreach (string file in new[] { "World.pix", "PlayerData.pix", "CharacterData.pix", "Inventory.pix", "Chunk_0_0_0.pix" })
                Assert.True(File.Exists(Engine.WorldPath + file), file);
        }
    }

    /// <summary>
    /// Moves the world list's selection onto the neighbour of that name; the list keeps the
    /// folders' order on disk.
    /// </summary>
    static void SelectNeighbour(Game game, string name)
    {
        // Next is clicked when the name shows in the Text_World_2 slot, and Previous otherwise.
        // The assert then confirms that the name moved into Text_World_1, so the name must sit
        // right beside the current selection.
        game.Click(game.Text("Canvas/SelectTerrainPanel/Text_World_2") == name ? "Canvas/SelectTerrainPanel/Btn_Next" : "Canvas/SelectTerrainPanel/Btn_Previous");
        Assert.Equal(name, game.Text("Canvas/SelectTerrainPanel/Text_World_1"));
    }

    [Fact]
    public void NewWorldIsCreatedListedLoadedAndDeletedAndTheCoinsStay()
    {
        using (Game game = new Game())
        {
            game.Click("Canvas/MainPanel/Btn_Gift");
            game.Click("Canvas/GiftPanel/Btn_Collect");
            string coins = game.Text("Canvas/MainPanel/Text_Coins");
            game.Click("Canvas/MainPanel/Btn_Menu");
            game.Click("Canvas/MenuPanel/Panel_Buttons/Btn_NewWorld");
            game.Click("Canvas/NewTerrainPanel/Btn_Create");
            // The first Create has no name set, so the name hint must appear. The fields are then
            // filled in and Create is clicked again.
            Assert.True(game.Find("Canvas/NewTerrainPanel/Hint_Name").activeSelf);
            game.Do("set Canvas/NewTerrainPanel/InputField_Name Second\nset Canvas/NewTerrainPanel/Dropdown_Type 0");
            game.Click("Canvas/NewTerrainPanel/Btn_Create");
            game.Do("run 8");
            Assert.Equal("Second", Engine.WorldName);
            Assert.Equal(0, Engine.TerrainType);
            // The coin text read after the gift must be unchanged in the new world.
            Assert.Equal(coins, game.Text("Canvas/MainPanel/Text_Coins"));

            game.Click("Canvas/MainPanel/Btn_Menu");
            game.Click("Canvas/MenuPanel/Panel_Buttons/Btn_SelectWorld");
            Assert.Equal("Second", game.Text("Canvas/SelectTerrainPanel/Text_World_1"));
            // The world being deleted is the loaded one, and this step expects Hint_Delete to be
            // shown.
            game.Click("Canvas/SelectTerrainPanel/Btn_Delete");
            Assert.True(game.Find("Canvas/SelectTerrainPanel/Hint_Delete").activeSelf);
            SelectNeighbour(game, "World");
            game.Click("Canvas/SelectTerrainPanel/Btn_Load");
            game.Do("run 8");
            Assert.Equal("World", Engine.WorldName);
            Assert.Equal(1, Engine.TerrainType);

            game.Click("Canvas/MainPanel/Btn_Menu");
            game.Click("Canvas/MenuPanel/Panel_Buttons/Btn_SelectWorld");
            SelectNeighbour(game, "Second");
            game.Click("Canvas/SelectTerrainPanel/Btn_Delete");
            // Deleting Second from within World must remove its folder under DataPath and move the
            // selection back to World.
            Assert.False(Directory.Exists(Engine.DataPath + "/Second"));
            Assert.Equal("World", game.Text("Canvas/SelectTerrainPanel/Text_World_1"));
        }
    }
}
