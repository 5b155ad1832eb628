/*
 * Drives the game through its own input paths (UI clicks, touch and key scripts passed to Game.Do,
 * timed runs) and checks how blocks are placed, removed and toggled, and how water, creatures and
 * dynamite behave afterwards. Each test opens a fresh Game in a using block and reads cells back
 * through Game.Voxel, whose text holds the block id first and a second number after it. The tests
 * rely on a start layout where the ground top is at y 13 and looking down targets the ground cell
 * (8, 13, 10), so a tap places at (8, 14, 10). BlockRuleTests.At builds the VoxelInfo that both
 * classes use to edit cells directly, without going through the player's view.
 */
using TelsaVel;
using UnityEngine;
using Xunit;

public class BlockTests
{
    /// <summary>
    /// Buys premium blocks and holds them from the first free hotbar slot (slot 2).
    /// </summary>
    static void Buy(Game game, int id, int count)
    {
        // Each click depends on the panel the one before it opened: the menu, the premium tab, the
        // block's button, then the buy-or-add box, whose Buy button opens the count dialog.
        game.Click("Canvas/MainPanel/Btn_Menu");
        game.Click("Canvas/MenuPanel/Tab_Premium");
        game.Click("Canvas/MenuPanel/Scroll_Premium/ScrollableList/Btn_Block_" + id);
        game.Click("Canvas/MsgBox_BuyOrAdd/Btn_Buy");
        // The count goes into the input field through a set command before Buy; callers create the
        // Game with 100 coins for this purchase.
        game.Do("set Canvas/MsgBox_BuyPremiumBlocks/Item_Count/InputField " + count);
        game.Click("Canvas/MsgBox_BuyPremiumBlocks/Btn_Buy");
        game.Click("Canvas/MsgBox_BuyOrAdd/Btn_Add");
        game.Click("Canvas/MsgBox_BuyOrAdd/Btn_Close");
        game.Click("Canvas/MenuPanel/Panel_Buttons/Btn_Close");
        game.Click("Canvas/InventoryButtons/Slot_2");
    }

    [Fact]
    public void TapPlacesTheHeldBlockFacingThePlayer()
    {
        using (Game game = new Game())
        {
            // Block id 1 goes into the hand; the tap targets the ground cell (8, 13, 10) and
            // places on its top at (8, 14, 10).
            game.Hold(1);
            game.LookDown();
            game.Tap();

            // A tap from this start view records 1 as the second number, while cells written with
            // SetVoxel(id, 0, ...) in other tests read 0.
            Assert.Equal("1 1", game.Voxel(8, 14, 10));
        }
    }

    [Fact]
    public void HoldingTheSwordStillRemovesTheBlockLookedAt()
    {
        using (Game game = new Game())
        {
            game.LookDown();
            // Slot 1 is clicked instead of Hold, and touch id 2 is held at the screen centre;
            // after 0.1 s the touch indicator must already show, and the cell is checked once the
            // hold totals 0.4 s.
            game.Click("Canvas/InventoryButtons/Slot_1");
            game.Do("touch 2 began 640 360\nrun 0.1");
            Assert.True(game.Find("Canvas/MainPanel/TouchIndicator").GetComponent<UnityEngine.UI.Image>().enabled);
            game.Do("run 0.3\ntouch 2 ended 640 360");

            Assert.Equal("0 0", game.Voxel(8, 13, 10));
        }
    }

    [Fact]
    public void ToggleOpensTheDoorLookedAt()
    {
        using (Game game = new Game(coins: 100))
        {
            // Buys one door block (id 60), which ends up in the hand through slot 2.
            Buy(game, 60, 1);
            game.LookDown();
            game.Tap();
            Assert.Equal("60 1", game.Voxel(8, 14, 10));
            // With this block looked at, the toggle button becomes interactable.
            Assert.True(game.Find("Canvas/MainPanel/Btn_Toggle").GetComponent<UnityEngine.UI.Button>().interactable);

            Assert.Equal(0, Global.uiController.inventoryBlocks[3].blockIndex);

            game.Click("Canvas/MainPanel/Btn_Toggle");

            // Toggling swaps id 60 for 61 in place, keeps the second number, and switches the
            // button image to the ToggleOn sprite.
            Assert.Equal("61 1", game.Voxel(8, 14, 10));
            Assert.Equal("ToggleOn", game.Find("Canvas/MainPanel/Btn_Toggle/Image").GetComponent<UnityEngine.UI.Image>().sprite.name);
        }
    }

    [Fact]
    public void ToggleLaysThePlayerOnTheBedAndAgainStandsUp()
    {
        using (Game game = new Game(coins: 100))
        {
            Buy(game, 62, 1);
            game.LookDown();
            game.Tap();
            // The standing position is stored first so the second toggle can be checked to return
            // exactly there.
            Vector3 standing = Global.playerController.transform.position;

            game.Click("Canvas/MainPanel/Btn_Toggle");
            Assert.Equal(PlayerController.Condition.Lie, Global.playerController.currentCondition);
            // Lying puts the player at the bed's x and z, half a cell above its y 14, while the
            // bed cell turns from 62 to 63.
            Assert.Equal(new Vector3(8, 14.5f, 10), Global.playerController.transform.position);
            Assert.Equal("63 1", game.Voxel(8, 14, 10));

            game.Click("Canvas/MainPanel/Btn_Toggle");
            Assert.Equal(PlayerController.Condition.Stand, Global.playerController.currentCondition);
            Assert.Equal(standing, Global.playerController.transform.position);
        }
    }

    [Fact]
    public void ToggledDynamiteGoesOffAndSetsOffDynamiteBeside()
    {
        using (Game game = new Game(coins: 100))
        {
            // Two dynamite blocks (87): the first tap puts one at (8, 14, 10) and the second tap
            // lands the other beside it at z 9.
            Buy(game, 87, 2);
            game.LookDown();
            game.Tap();
            game.Tap();
            Assert.Equal("87 1", game.Voxel(8, 14, 9));

            game.Click("Canvas/MainPanel/Btn_Toggle");
            game.Do("run 2.5");

            // Each blast clears the cube one cell around it, so (8, 13, 8) is reached only from z
            // 9 and (8, 13, 11) only from z 10; both being cleared shows both went off, while (8,
            // 13, 12), two cells from either, keeps its ground block 1.
            Assert.Equal("0 0", game.Voxel(8, 14, 10));
            Assert.Equal("0 0", game.Voxel(8, 13, 8));
            Assert.Equal("0 0", game.Voxel(8, 13, 11));
            Assert.Equal("1 0", game.Voxel(8, 13, 12));
        }
    }

    [Fact]
    public void PlacedWaterSpreadsSidePieces()
    {
        using (Game game = new Game())
        {
            // Water (95) placed by tap adds side pieces 202 on +x, -x and +z, each with its own
            // second number, and a corner piece 204 on the +x +z diagonal.
            game.Hold(95);
            game.LookDown();
            game.Tap();

            Assert.Equal("95 1", game.Voxel(8, 14, 10));
            Assert.Equal("202 3", game.Voxel(9, 14, 10));
            Assert.Equal("202 2", game.Voxel(7, 14, 10));
            Assert.Equal("202 0", game.Voxel(8, 14, 11));
            Assert.Equal("204 0", game.Voxel(9, 14, 11));

            // Water flows into the gap under it; removed water takes its side pieces along.
            Voxel.DestroyBlock(BlockRuleTests.At(8, 13, 10, Direction.up));
            // Each 0.2 s run lets the change spread before the cells are read.
            game.Do("run 0.2");
            Assert.Equal("201 0", game.Voxel(8, 13, 10));
            Voxel.DestroyBlock(BlockRuleTests.At(8, 14, 10, Direction.up));
            game.Do("run 0.2");
            Assert.Equal("0 0", game.Voxel(9, 14, 10));
            Assert.Equal("0 0", game.Voxel(9, 14, 11));
            Assert.Equal("95 0", game.Voxel(8, 13, 10));
        }
    }

    [Fact]
    public void PlacedWaterSettlesWithCornerPiecesAndFillsAPitToItsFloor()
    {
        using (Game game = new Game())
        {
            game.Hold(95);
            game.LookDown();
            game.Tap();
            // After a second the water has settled: a side piece on -z at (8, 14, 9), corner
            // pieces on both -x diagonals, and nothing two cells away at x 10.
            game.Do("run 1");

            Assert.Equal("202 1", game.Voxel(8, 14, 9));
            Assert.Equal("204 1", game.Voxel(7, 14, 9));
            Assert.Equal("204 2", game.Voxel(7, 14, 11));
            Assert.Equal("0 0", game.Voxel(10, 14, 10));

            // Clears a shaft three cells deep at (12, 11..13, 10), leaving the floor at y 10, then
            // puts water in at its top.
            for (int y = 11; y <= 13; y++)
                BlockRuleTests.At(12, y, 10, Direction.up).SetVoxel(0, 0, true);
            Voxel.PlaceBlock(BlockRuleTests.At(12, 13, 10, Direction.up), 95, 0);
            game.Do("run 1");
            // The water reaches the lowest open cell, y 11, as piece 201, and the floor block 2 is
            // not replaced.
            Assert.Equal("201 0", game.Voxel(12, 11, 10));
            Assert.Equal("2 0", game.Voxel(12, 10, 10));
        }
    }

    [Fact]
    public void PlacedCreatureWalksAndComesBackWithTheWorld()
    {
        using (Game game = new Game())
        {
            game.Hold(100);
            game.LookDown();
            game.Tap();
            // A creature block (100) leaves its cell empty and appears as an Animal_AI object
            // instead.
            Assert.Equal("0 0", game.Voxel(8, 14, 10));
            Animal_AI sheep = Object.FindObjectOfType<Animal_AI>();
            Vector3 start = sheep.transform.position;
            game.Do("run 3");
            Assert.NotEqual(start, sheep.transform.position);

            // Restart reloads the saved world, and the creature has to come back with it.
            game.Restart();

            Assert.NotNull(Object.FindObjectOfType<Animal_AI>());
        }
    }

    [Fact]
    public void PlacedBirdClimbsAndPlacedFishSwims()
    {
        using (Game game = new Game())
        {
            // Placed directly through Voxel.PlaceBlock rather than by tap; after 3 s the bird has
            // climbed above y 15 and the fish has left x 10.
            Voxel.PlaceBlock(BlockRuleTests.At(6, 14, 12, Direction.up), 101, 0);
            Voxel.PlaceBlock(BlockRuleTests.At(10, 14, 12, Direction.up), 102, 0);
            game.Do("run 3");

            Assert.True(Object.FindObjectOfType<Bird_AI>().transform.position.y > 15);
            // Placed while the player faces +z, so it keeps the heading for that side.
            Assert.InRange(Object.FindObjectOfType<Bird_AI>().transform.eulerAngles.y, 150, 220);
            Vector3 fish = Object.FindObjectOfType<Fish_AI>().transform.position;
            Assert.NotEqual(10f, fish.x);
        }
    }

    [Fact]
    public void ASheepInAPitThatFillsWithWaterFloatsUp()
    {
        using (Game game = new Game())
        {
            // Opens a pit four cells deep at x 12, z 10 (y 10..13) and runs a frame before the
            // sheep is put at its bottom.
            for (int y = 10; y <= 13; y++)
                BlockRuleTests.At(12, y, 10, Direction.up).SetVoxel(0, 0, true);
            game.Do("run 0.2");
            Voxel.PlaceBlock(BlockRuleTests.At(12, 10, 10, Direction.up), 100, 0);
            game.Do("run 1");
            Transform sheep = Object.FindObjectOfType<Animal_AI>().transform;
            Assert.True(sheep.position.y < 11);

            // Fills y 10..12 with piece 201 and the top cell y 13 with water block 95; within 3 s
            // the sheep has to rise above y 12.
            for (int y = 10; y <= 13; y++)
                BlockRuleTests.At(12, y, 10, Direction.up).SetVoxel((ushort)(y < 13 ? 201 : 95), 0, true);
            game.Do("run 3");
            Assert.True(sheep.position.y > 12);
        }
    }
}

public class BlockRuleTests
{
    /// <summary>
    /// Builds the VoxelInfo for world cell (x, y, z) from the chunk holding that point, the cell's
    /// index inside it and the index of its neighbour across the given face. SetVoxel and
    /// DestroyBlock on the result act on the cell itself, e.g. At(8, 13, 10, up) names the ground
    /// cell that taps target.
    /// </summary>
    internal static VoxelInfo At(int x, int y, int z, Direction face)
    {
        Chunk chunk = Engine.PositionToChunk(new Vector3(x, y, z)).GetComponent<Chunk>();
        Index index = chunk.PositionToVoxelIndex(new Vector3(x, y, z));
        return new VoxelInfo(index, chunk) { adjacentIndex = chunk.GetAdjacentIndex(index, face) };
    }

    /// <summary>
    /// Asks the prototype object of the block type, found by id through Engine.GetVoxelGameObject,
    /// whether that type may be placed against the given cell and face.
    /// </summary>
    static bool CanPlace(int id, VoxelInfo info)
    {
        return Engine.GetVoxelGameObject((ushort)id).GetComponent<VoxelEvents>().CanPlace(info);
    }

    [Fact]
    public void DoorsFencesWindowsGoOnTopAndLaddersOnSolidSides()
    {
        using (Game game = new Game())
        {
            // Ids 60, 70 and 71 are accepted on the up face of the ground at (8, 13, 10) and
            // refused on its back face; 72 is the reverse.
            foreach (int id in new[] { 60, 70, 71 })
            {
                Assert.True(CanPlace(id, At(8, 13, 10, Direction.up)));
                Assert.False(CanPlace(id, At(8, 13, 10, Direction.back)));
            }
            Assert.False(CanPlace(72, At(8, 13, 10, Direction.up)));
            Assert.True(CanPlace(72, At(8, 13, 10, Direction.back)));

            At(8, 14, 10, Direction.up).SetVoxel(71, 0, true);
            At(8, 14, 11, Direction.up).SetVoxel(31, 0, true);
            // Against the 71 just set, the back face refuses 72, while the back face of the 31
            // accepts 60.
            Assert.False(CanPlace(72, At(8, 14, 10, Direction.back)));
            Assert.True(CanPlace(60, At(8, 14, 11, Direction.back)));
        }
    }

    [Fact]
    public void TappingAPlantOrWaterReplacesItAndAPlantNeverReplacesAPlant()
    {
        using (Game game = new Game())
        {
            // Block 31 is set in the target cell and a short run follows before the tap; held
            // block 1 then replaces it.
            At(8, 14, 10, Direction.up).SetVoxel(31, 0, true);
            game.Do("run 0.2");
            game.Hold(1);
            game.LookDown();
            game.Tap();
            Assert.Equal("1 1", game.Voxel(8, 14, 10));

            At(8, 14, 10, Direction.up).SetVoxel(31, 0, true);
            game.Do("run 0.2");
            game.Hold(30);
            // Holding 30 and tapping the same 31 leaves it as 31 0.
            game.Tap();
            Assert.Equal("31 0", game.Voxel(8, 14, 10));

            // Under water the view reaches the ground, and the water above it is replaced.
            At(8, 14, 10, Direction.up).SetVoxel(95, 0, true);
            game.Hold(4);
            // Calls block 1's add handler directly with the ground cell as target; the placement
            // goes to its up neighbour (8, 14, 10), replacing the water there with held block 4.
            Engine.GetVoxelGameObject(1).GetComponent<VoxelEvents>().OnButtonClick(ButtonTypes.add, At(8, 13, 10, Direction.up));
            Assert.Equal("4 1", game.Voxel(8, 14, 10));
        }
    }

    [Fact]
    public void NothingIsPlacedAboveTheHighLimitOrRemovedBelowTheLowLimit()
    {
        using (Game game = new Game())
        {
            game.Hold(1);
            game.LookDown();
            // The ground is at 13, so the block would go to 14.
            Engine.highLimit = 13;
            game.Tap();
            Assert.Equal("0 0", game.Voxel(8, 14, 10));

            // Nor into the player's own cell, when looking straight down.
            game.Do("touch 1 began 640 360\ntouch 1 moved 640 0\ntouch 1 ended 640 0");
            // With the limit raised again, the tap is now aimed straight down, at the player's own
            // cell (8, 14, 8).
            Engine.highLimit = 20;
            game.Tap();
            Assert.Equal("0 0", game.Voxel(8, 14, 8));

            // lowLimit 14 keeps the sword hold from removing the ground at y 13.
            Engine.lowLimit = 14;
            game.Click("Canvas/InventoryButtons/Slot_1");
            game.Do("touch 2 began 640 360\nrun 0.5\ntouch 2 ended 640 360");
            Assert.Equal("1 0", game.Voxel(8, 13, 8));
        }
    }

    /// <summary>
    /// Sets dynamite 87 in the cell, calls the prototype's Detonate on it, then runs the host 0.2 s
    /// before any cell is read.
    /// </summary>
    static void Detonate(int x, int y, int z)
    {
        VoxelInfo dynamite = At(x, y, z, Direction.up);
        dynamite.SetVoxel(87, 0, true);
        Engine.GetVoxelGameObject(87).GetComponent<VoxelDynamiteEvents>().Detonate(dynamite, true);
        Host.Run(0.2f);
    }

    [Fact]
    public void DynamiteClearsTheCubeAroundItAcrossChunkBordersButNotBedrock()
    {
        using (Game game = new Game())
        {
            // Dynamite at x 16, the first column of chunk 1, clears x 15 of chunk 0 but not x 14.
            Detonate(16, 2, 4);
            Assert.Equal("0 0", game.Voxel(15, 1, 3));
            Assert.Equal("3 0", game.Voxel(14, 1, 3));
            Assert.Equal("0 0", game.Voxel(17, 3, 5));

            // At x 15, the last column of chunk 0, on the bedrock.
            Detonate(15, 1, 12);
            Assert.Equal("0 0", game.Voxel(16, 1, 11));
            Assert.Equal("3 0", game.Voxel(17, 1, 11));
            Assert.Equal("0 0", game.Voxel(14, 2, 13));
            // The bedrock block 140 at y 0 under the blast stays, while cells at y 1 and y 2
            // around it are cleared.
            Assert.Equal("140 0", game.Voxel(15, 0, 12));
        }
    }
}
