/*
 * The game's scene as the Unity editor would hold it: the objects, components, inspector values and
 * button wiring that the scripts expect. Art is a blank placeholder: every mesh is a unit cube.
 * UI rectangles are placed in screen pixels on a 1280x720 screen.
 */
using System;
using System.Collections.Generic;
using TelsaVel;
using TORVONO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in a fixed order: plugins, then the Engine's block table, then the
/// player, the canvas, the sky, clouds and bonus level. Later steps read what earlier ones made.
/// BuildPlayer looks up the Engine's Blocks, and the day-night cycle and frame counter find canvas
/// children through s_Canvas, which BuildUI sets.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Buttons that act while held, as the editor's pointer down and up events would wire them.
    /// </summary>
    public static readonly Dictionary<GameObject, Action<bool>> Hold = new Dictionary<GameObject, Action<bool>>();

    /// <summary>
    /// Free blocks. Their order sets grid places in Tab_Blocks (five a row) and child order under
    /// hotbar slots and BlockInventory. Each id needs an Engine.Blocks entry, since BuildPlayer
    /// reads prefabs[id].
    /// </summary>
    public static readonly int[] PlainBlocks = { 1, 2, 3, 4, 5, 30, 31, 95, 203, 70, 71, 72, 100, 101, 102 };
    /// <summary>
    /// PremiumPrices matches this array by index: 60 costs 20, 62 costs 40, 64 costs 30, and 87
    /// costs 15.
    /// </summary>
    public static readonly int[] PremiumBlocks = { 60, 62, 64, 87 };
    static readonly int[] PremiumPrices = { 20, 40, 30, 15 };

    /// <summary>
    /// Labels for Icons in the message boxes, and the prefab names Creature gives ids 100 to 102.
    /// An id looked up but missing here throws KeyNotFoundException during Build.
    /// </summary>
    static readonly Dictionary<int, string> BlockNames = new Dictionary<int, string>
    {
        { 0, "Air" }, { 1, "Grass" }, { 2, "Dirt" }, { 3, "Stone" }, { 4, "Wood" }, { 5, "Sand" }, { 30, "Tall Grass" }, { 31, "Flower" },
        { 60, "Door" }, { 61, "Open Door" }, { 62, "Bed" }, { 63, "Used Bed" }, { 64, "Sofa" }, { 65, "Used Sofa" }, { 70, "Fence" },
        { 71, "Window" }, { 72, "Ladder" }, { 87, "Dynamite" }, { 95, "Water" }, { 100, "Sheep" }, { 101, "Bird" }, { 102, "Fish" },
        { 140, "Bedrock" }, { 201, "Deep Water" }, { 202, "Water Side" }, { 203, "Bubble Water" }, { 204, "Water Corner" }
    };

    /// <summary>
    /// Made once per Build and shared by every block prefab and the chunk prefab.
    /// </summary>
    static Mesh s_Cube;
    /// <summary>
    /// Set by BuildUI. Build reads it afterwards, and the Btn_Gift listener reads it at click time.
    /// </summary>
    static Transform s_Canvas;

    public static void Build()
    {
        // Cleared so entries for objects from an earlier Build do not remain.
        Hold.Clear();
        // Must precede BuildBonusLevel, whose NameToLayer("Enemy") expects layer 8 to be named.
        LayerMask.AddLayer("Enemy", 8);
        // Made before BuildEngine, since Block assigns s_Cube to each prefab.
        s_Cube = CubeMesh();

        // Plugins wake first, so a reward notification reaches the coins before the UI reads them.
        PluginController plugins = New("PluginController").AddComponent<PluginController>();
        plugins.m_Flurry = Prefab("Flurry");
        plugins.m_Flurry.AddComponent<FlurryAnalyticsHelper>();
        plugins.m_AdsManager = Prefab("AdsManager");
        // The game's ids of each service, in that service's form, as the inspector holds them.
        AdsManager ads = plugins.m_AdsManager.AddComponent<AdsManager>();
        ads.UnityAdsAndroidID = "1486550";
        ads.AdcolonyAndroidAppID = "app5f1c9e2b7a4d4e31";
        ads.AdcolonyAndroidVideoIDs = new[] { "vz3b8e1f0c6d2a4b7e", "vz9a4d7c2e5f1b3c8d" };

        // The order matters. BuildPlayer finds the Engine created here, and BuildUI wires the
        // player's joystick and toggle button.
        BuildEngine();
        PlayerController player = BuildPlayer();
        UI_Controller ui = BuildUI(player);

        DayNightCycle cycle = New("DayNightCycle").AddComponent<DayNightCycle>();
        GameObject skyDome = New("SkyDome");
        skyDome.transform.position = new Vector3(0, 20, 0);
        cycle.m_RendererSkyDome = skyDome.AddComponent<MeshRenderer>();
        // The player and the cycle share one sky dome transform.
        player.skyDome = skyDome.transform;
        GameObject dayLight = New("DayLight", cycle.transform);
        cycle.trSun = dayLight.transform;
        cycle.sunLight = dayLight.AddComponent<Light>();
        // This path lookup needs BuildUI to have run; a renamed Img_Sun would make GetComponent
        // throw NullReferenceException.
        cycle.sunImage = s_Canvas.Find("MainPanel/Img_Sun").GetComponent<Image>();
        cycle.colSunRise = new Color(1f, 0.6f, 0.2f);
        cycle.colSunSet = new Color(1f, 0.3f, 0.1f);
        // One full day lasts 600 seconds, which is ten minutes.
        cycle.secondsInFullDay = 600;
        ui.m_DayNightCycle = cycle;

        GameObject sun = New("Sun");
        sun.AddComponent<Light>();
        sun.AddComponent<Sun>();

        GameObject clouds = New("Clouds");
        clouds.transform.position = new Vector3(0, 80, 0);
        clouds.AddComponent<CloudController>();
        for (int i = 0; i < 4; i++)
            New("CloudGroup_" + (i + 1), clouds.transform).transform.localPosition = new Vector3(i % 2 == 0 ? -100 : 100, 0, i < 2 ? -100 : 100);

        New("CharacterData").AddComponent<CharacterData>();
        FrameRateDisplay fps = New("FrameRate").AddComponent<FrameRateDisplay>();
        fps.text_FPS = s_Canvas.Find("MainPanel/Text_FPS").GetComponent<Text>();

        // Runs last; it relies on layer 8 being named at the start of Build.
        BuildBonusLevel();
    }

    static void BuildEngine()
    {
        GameObject engineObj = New("Engine");
        Engine engine = engineObj.AddComponent<Engine>();
        // 205 slots hold ids 0 to 204, and 204 is the highest id assigned. Slots never assigned
        // stay null.
        engine.Blocks = new GameObject[205];

        engine.Blocks[0] = Prefab("Block_0");
        // Air gets no mesh, events or collider. Block can't make it because Block always adds an
        // events component.
        Voxel air = engine.Blocks[0].AddComponent<Voxel>();
        air.VTransparency = Transparency.transparent;
        air.VColliderType = ColliderType.none;
        // Plain solid cubes, including 140, which is not in PlainBlocks and so is offered nowhere
        // in the UI.
        foreach (int id in new[] { 1, 2, 3, 4, 5, 140 })
            Block<DefaultVoxelEvents>(engine, id, Transparency.solid, ColliderType.cube, false);
        // Tall grass and flower are the only blocks with the plant flag set.
        Block<VoxelGrass>(engine, 30, Transparency.transparent, ColliderType.none, true);
        Block<DefaultVoxelEvents>(engine, 31, Transparency.transparent, ColliderType.none, true);

        VoxelWaterEvents.Type[] waterTypes = { VoxelWaterEvents.Type.Empty, VoxelWaterEvents.Type.Full, VoxelWaterEvents.Type.Side, VoxelWaterEvents.Type.Full, VoxelWaterEvents.Type.Corner };
        int[] waterIds = { 95, 201, 202, 203, 204 };
        for (int i = 0; i < waterIds.Length; i++)
        {
            // The arrays pair by index: 95 gets Empty, 201 Full, 202 Side, 203 Full and 204
            // Corner. Every water block gets the same empty, side and corner ids, so each can turn
            // into the others. particleBlockId 0 replaces the id Block set.
            VoxelWaterEvents water = Block<VoxelWaterEvents>(engine, waterIds[i], Transparency.transparent, ColliderType.none, false);
            water.m_type = waterTypes[i];
            water.emptyID = 201;
            water.sideID = 202;
            water.cornerID = 204;
            water.particleBlockId = 0;
        }

        // Pairs are 60/61, 62/63 and 64/65. The open door has no collider, while the used bed and
        // sofa keep a cube.
        ToggleBlocks<VoxelDoorEvents>(engine, 60, ColliderType.none);
        ToggleBlocks<VoxelBedEvents>(engine, 62, ColliderType.cube);
        ToggleBlocks<VoxelSofaEvents>(engine, 64, ColliderType.cube);

        VoxelDynamiteEvents dynamiteBlock = Block<VoxelDynamiteEvents>(engine, 87, Transparency.solid, ColliderType.cube, false);
        dynamiteBlock.SpawnableItem = Prefab("Dynamite");
        Dynamite dynamite = dynamiteBlock.SpawnableItem.AddComponent<Dynamite>();
        // The spawned dynamite explodes after 2, and its explosion effect lives 1.
        dynamite.explosionTime = 2;
        dynamite.ps_Explosion = Effect("Explosion", 1);

        Block<VoxelFenceEvents>(engine, 70, Transparency.transparent, ColliderType.cube, false);
        Block<VoxelWindowEvents>(engine, 71, Transparency.transparent, ColliderType.cube, false);
        VoxelLadderEvents ladderBlock = Block<VoxelLadderEvents>(engine, 72, Transparency.transparent, ColliderType.none, false);
        ladderBlock.SpawnableItem = Prefab("Ladder");
        ladderBlock.SpawnableItem.layer = 2;
        // The ladder block itself has no collider. Its spawned item is a trigger on layer 2, which
        // Unity reserves for Ignore Raycast.
        ladderBlock.SpawnableItem.AddComponent<BoxCollider>().isTrigger = true;
        ladderBlock.SpawnableItem.AddComponent<Ladder>();

        // Creature returns the AI component, so its gameObject is the sheep's spawned item, not
        // the block prefab.
        Creature<Animal_AI>(engine, 100).gameObject.AddComponent<ColliderEventsSender>();
        Creature<Bird_AI>(engine, 101).heightRange = new Vector2(40, 55);
        Fish_AI fish = Creature<Fish_AI>(engine, 102);
        // Keys at 0, 1 and 2 swing the value from -20 to 20 and back to -20.
        fish.swimRotationCurve = new AnimationCurve(new Keyframe(0, -20), new Keyframe(1, 20), new Keyframe(2, -20));

        ChunkManager chunkManager = engineObj.AddComponent<ChunkManager>();
        chunkManager.ChunkObject = Prefab("Chunk");
        chunkManager.ChunkObject.tag = "Chunk";
        chunkManager.ChunkObject.AddComponent<MeshFilter>();
        // The chunk prefab keeps a MeshFilter and MeshCollider, but its renderer starts disabled.
        chunkManager.ChunkObject.AddComponent<MeshRenderer>().enabled = false;
        chunkManager.ChunkObject.AddComponent<MeshCollider>();
        Chunk chunk = chunkManager.ChunkObject.AddComponent<Chunk>();
        chunk.m_CubeMesh = s_Cube;
        // The trigger-only child collider is created under the prefab, so each chunk made from it
        // has its own NoCollide.
        MeshCollider noCollide = New("NoCollide", chunkManager.ChunkObject.transform).AddComponent<MeshCollider>();
        noCollide.isTrigger = true;
        chunk.m_NoCollideCollider = noCollide;
    }

    /// <summary>
    /// Stores the prefab at engine.Blocks[id], replacing any earlier one with that id. It returns
    /// the events component for the caller to configure further. particleBlockId defaults to the
    /// block's own id.
    /// </summary>
    static T Block<T>(Engine engine, int id, Transparency transparency, ColliderType collider, bool plant) where T : DefaultVoxelEvents
    {
        GameObject block = Prefab("Block_" + id);
        Voxel voxel = block.AddComponent<Voxel>();
        voxel.VMesh = s_Cube;
        voxel.VTransparency = transparency;
        voxel.VColliderType = collider;
        voxel.VPlant = plant;
        engine.Blocks[id] = block;

        T events = block.AddComponent<T>();
        events.particleBlockId = id;
        return events;
    }

    /// <summary>
    /// A block and its toggled twin, each toggling into the other.
    /// </summary>
    static void ToggleBlocks<T>(Engine engine, int id, ColliderType on) where T : VoxelToggleEvents
    {
        // For id 60, block 60 toggles to 61 and 61 toggles back to 60 with m_ToggleOn set. The
        // closed block always collides as a cube, and only the open one uses the given collider.
        T closed = Block<T>(engine, id, Transparency.transparent, ColliderType.cube, false);
        closed.ToggleBlockIndex = id + 1;
        T open = Block<T>(engine, id + 1, Transparency.transparent, on, false);
        open.ToggleBlockIndex = id;
        open.m_ToggleOn = true;
        // Both halves show the closed block's particles.
        open.particleBlockId = id;
    }

    static T Creature<T>(Engine engine, int id) where T : Character_AI
    {
        // The placed block has no collider. The creature itself is the spawned item, named from
        // BlockNames, so its id must be listed there.
        VoxelCharacterEvents block = Block<VoxelCharacterEvents>(engine, id, Transparency.transparent, ColliderType.none, false);
        block.SpawnableItem = Prefab(BlockNames[id]);
        CharacterController controller = block.SpawnableItem.AddComponent<CharacterController>();
        controller.height = 0.9f;
        controller.radius = 0.4f;
        block.SpawnableItem.AddComponent<MeshRenderer>();
        block.SpawnableItem.AddComponent<Animator>();
        New("Mesh", block.SpawnableItem.transform);
        // Returning the AI component lets callers configure the creature directly.
        return block.SpawnableItem.AddComponent<T>();
    }

    static PlayerController BuildPlayer()
    {
        GameObject playerObj = New("Player");
        playerObj.tag = "Player";
        playerObj.layer = 2;
        // Starts at x 8, y 40, z 8, on layer 2, which Unity reserves for Ignore Raycast.
        playerObj.transform.position = new Vector3(8, 40, 8);
        CharacterController controller = playerObj.AddComponent<CharacterController>();
        controller.height = 1.8f;
        controller.radius = 0.3f;
        PlayerController player = playerObj.AddComponent<PlayerController>();
        player.forwardSpeed = 4;
        player.backwardSpeed = 2;
        player.sidestepSpeed = 3;
        player.jumpSpeed = 16;
        player.m_Damage = 50;
        player.cameraMode = PlayerController.CameraMode.None;
        SimpleMouseRotator bodyRotator = playerObj.AddComponent<SimpleMouseRotator>();
        bodyRotator.rotationType = SimpleMouseRotator.RotationType.Horizontal;
        // The chained assignment sets both sensitivities to 150.
        bodyRotator.lSensitivityX = bodyRotator.lSensitivityY = 150;
        playerObj.AddComponent<AudioSource>();
        playerObj.AddComponent<SoundController>().m_Clips = new[] { Clip("Jump") };
        playerObj.AddComponent<ColliderEventsSender>();
        playerObj.AddComponent<ChunkLoader>();
        CameraEventsSender eventsSender = playerObj.AddComponent<CameraEventsSender>();
        eventsSender.Range = 6;
        GameObject selection = New("BlockSelection");
        // The selection marker's renderer starts off.
        selection.AddComponent<MeshRenderer>().enabled = false;
        eventsSender.blockSelection = selection;
        player.cameraEventsSender = eventsSender;

        GameObject enabler = New("ObjectEnabler", playerObj.transform);
        enabler.layer = 2;
        BoxCollider enablerBox = enabler.AddComponent<BoxCollider>();
        enablerBox.isTrigger = true;
        // A child trigger box 64 by 256 by 64 that moves with the player.
        enablerBox.size = new Vector3(64, 256, 64);
        enabler.AddComponent<ObjectEnabler>();

        // The first-person camera sits 0.6 up and rotates vertically. The third-person camera sits
        // 1.5 up and 4 back, and turns around the player.
        player.firstPerson = Person(playerObj.transform, "FPS", new Vector3(0, 0.6f, 0), SimpleMouseRotator.RotationType.Vertical, "FPS_Idle");
        player.thirdPerson = Person(playerObj.transform, "TPS", new Vector3(0, 1.5f, -4), SimpleMouseRotator.RotationType.VerticalNHorizondal, "Idle");
        player.thirdPerson.cameraRotator.target_RotateAround = playerObj.transform;
        // The third-person camera and character start inactive, so first person is the starting
        // view.
        player.thirdPerson.camera.SetActive(false);
        player.thirdPerson.character.SetActive(false);
        // These extra clips are added only to the third-person animator.
        foreach (string state in new[] { "Lying", "Sitting", "Walk", "Jump", "Falling" })
            player.thirdPerson.animator.AddClip(state, 1);

        // BlockInventory hangs under the first-person inventory point.
        player.m_BlockInventory = New("BlockInventory", player.firstPerson.inventoryPoint);
        New("Sword_156", player.m_BlockInventory.transform).SetActive(false);
        Transform blocks = New("Blocks", player.m_BlockInventory.transform).transform;
        Transform characters = New("Characters", player.m_BlockInventory.transform).transform;
        // Held as PlayerController looks them up: a block with VoxelCharacterEvents as a character.
        GameObject[] prefabs = UnityEngine.Object.FindObjectOfType<Engine>().Blocks;
        foreach (int id in All(PlainBlocks, PremiumBlocks))
        {
            bool creature = prefabs[id].GetComponent<VoxelCharacterEvents>() != null;
            // Ids 100 to 102 are creatures, so 101 becomes Char_101 under Characters and 3 becomes
            // Block_3 under Blocks. Every one starts inactive.
            New((creature ? "Char_" : "Block_") + id, creature ? characters : blocks).SetActive(false);
        }

        // 52 materials, Skin_1 to Skin_52, matching the 52 skin buttons and 52 skin icons built
        // for the menu.
        player.charMaterials = new Material[52];
        for (int i = 0; i < 52; i++)
            player.charMaterials[i] = new Material { name = "Skin_" + (i + 1) };

        player.audioSrc_AddBlock = Effect("AddBlockSound", 1);
        // Only the add-block effect also carries an AudioSource.
        player.audioSrc_AddBlock.AddComponent<AudioSource>();
        player.ps_DeleteBlock = Effect("DeleteBlock", 1);
        player.ps_WaterSplash = Effect("WaterSplash", 1);
        return player;
    }

    /// <summary>
    /// A camera with its rotator and, under it, the character with the animator whose clips send
    /// the block events.
    /// </summary>
    static PlayerController.CustomPerson Person(Transform player, string prefix, Vector3 cameraPosition, SimpleMouseRotator.RotationType rotation, string idle)
    {
        PlayerController.CustomPerson person = new PlayerController.CustomPerson();
        person.camera = New(prefix + "Camera", player);
        // Both cameras carry the MainCamera tag.
        person.camera.tag = "MainCamera";
        person.camera.transform.localPosition = cameraPosition;
        person.camera.AddComponent<Camera>();
        person.cameraRotator = person.camera.AddComponent<SimpleMouseRotator>();
        person.cameraRotator.rotationType = rotation;
        person.cameraRotator.minimumY = -80;
        person.cameraRotator.maximumY = 80;
        person.cameraRotator.lSensitivityX = person.cameraRotator.lSensitivityY = 150;

        // The first-person character hangs under its camera and so follows the view's pitch; the
        // third-person one hangs under the player.
        person.character = New(prefix + "Character", prefix == "FPS" ? person.camera.transform : player);
        person.skinnedMesh = person.character.AddComponent<SkinnedMeshRenderer>();
        person.animator = person.character.AddComponent<Animator>();
        person.animator.AddClip(idle, 1);
        // Both clips last 0.3. The event at 0.1 makes the block change and the one at 0.25 returns
        // to idle, so the animation's timing decides when a block is added or removed.
        person.animator.AddClip("AddBlock", 0.3f, Event(0.1f, "AddBlock"), Event(0.25f, "GoToIdle"));
        person.animator.AddClip("RemoveBlock", 0.3f, Event(0.1f, "RemoveBlock"), Event(0.25f, "GoToIdle"));
        person.character.AddComponent<PlayerAnimationController>();
        person.inventoryPoint = New(prefix + "InventoryPoint", person.character.transform).transform;
        return person;
    }

    static UI_Controller BuildUI(PlayerController player)
    {
        // The canvas is centred at (640, 360) and sized 1280 by 720, covering the whole screen.
        GameObject canvas = UI("Canvas", null, 640, 360, 1280, 720);
        s_Canvas = canvas.transform;
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        UI_Controller ui = canvas.AddComponent<UI_Controller>();
        ui.inventory = canvas.AddComponent<Inventory>();
        canvas.AddComponent<AudioSource>();
        canvas.AddComponent<SoundController>().m_Clips = new[] { Clip("Refuse"), Clip("Buy") };
        ui.m_SurvivalLoadingText = "Get ready to survive...";
        ui.m_NormalLoadingText = "Loading world...";
        ui.scrollSpeed = 2;
        Transform c = canvas.transform;

        // Main screen
        ui.mainPanel = UI("MainPanel", c, 640, 360, 0, 0);
        Transform main = ui.mainPanel.transform;
        Btn("Btn_Menu", main, 60, 680, () => ui.EnableMenu(true));
        // The gift button's Text child is the timer. A click calls GetGift(true), then finds
        // GiftPanel by name through s_Canvas.
        ui.m_MainmenuGiftTimer = Txt("Text", Btn("Btn_Gift", main, 160, 680, () => { ui.GetGift(true); s_Canvas.Find("GiftPanel").gameObject.SetActive(true); }).transform, 160, 680);
        ui.txt_MainmenuBonusTimer = Txt("Text", Btn("Btn_BonusLevel", main, 260, 680, ui.ShowBonusLevelMessage).transform, 260, 680);
        // The toggle button passes ButtonTypes.toggle as an int to the player's
        // CameraEventsSender.
        ui.btn_Toggle = Btn("Btn_Toggle", main, 1200, 300, () => player.cameraEventsSender.OnClickButton((int)ButtonTypes.toggle)).gameObject;
        Img("Image", ui.btn_Toggle.transform, 1200, 300, 60, 60);
        // Blank sprites named only, so show can tell which one the game put on the image.
        ui.iconToggleOn = new Sprite { name = "ToggleOn" };
        ui.iconToggleOff = new Sprite { name = "ToggleOff" };
        ui.m_CoinsText = Txt("Text_Coins", main, 1180, 680);
        Img("Img_Sun", main, 1080, 680, 50, 50);
        Txt("Text_FPS", main, 640, 700);
        Image pad = Img("Joystick", main, 150, 150, 200, 200);
        player.moveTouchPad = pad.gameObject.AddComponent<Joystick>();
        Image indicator = Img("TouchIndicator", main, 640, 360, 60, 60);
        // The chained assignment turns both the drawing and raycast hits off until the game
        // enables the indicator.
        indicator.raycastTarget = indicator.enabled = false;
        ui.touchIndicator = indicator.gameObject.AddComponent<TouchIndicator>();
        ui.touchIndicator.img_Circle = Img("Circle", indicator.transform, 640, 360, 60, 60);
        ui.touchIndicator.img_Circle.raycastTarget = ui.touchIndicator.img_Circle.enabled = false;
        ui.waterEffect = Panel("WaterEffect", c);
        // Created hidden by Panel, and it never blocks raycasts even when shown.
        ui.waterEffect.GetComponent<Image>().raycastTarget = false;
        ui.damageEffectAnim = UI("DamageEffect", c, 640, 360, 0, 0).AddComponent<Animator>();
        ui.damageEffectAnim.AddClip("DamageEffect", 0.5f);
        UI("Indicator", ui.damageEffectAnim.transform, 640, 360, 0, 0);

        // Hotbar: slot 1 holds the sword for good; each slot has an icon for every block.
        ui.inventoryButtons = UI("InventoryButtons", c, 640, 50, 0, 0);
        ui.inventorySelectIcon = Img("SelectIcon", c, 360, 50, 80, 80).gameObject;
        ui.inventorySelectIcon.GetComponent<Image>().raycastTarget = false;
        // Eight slots spaced 80 apart from x 360 to x 920; SelectIcon starts over slot 1.
        ui.inventoryBlocks = new UI_Controller.InventoryBlock[8];
        for (int i = 0; i < 8; i++)
        {
            UI_Controller.InventoryBlock slot = new UI_Controller.InventoryBlock();
            float x = 360 + 80 * i;
            // The variable is declared before the lambda so the click reads the button assigned on
            // the next line. Each pass of the loop has its own variable.
            Button button = null;
            button = Btn("Slot_" + (i + 1), ui.inventoryButtons.transform, x, 50, () => ui.ChooseInventoryBlock(button.gameObject), 70, 70);
            slot.button = button.gameObject;
            // Slot 1 gets only the sword icon 156. Every other slot gets an inactive icon for all
            // 19 block ids.
            foreach (int id in i == 0 ? new[] { 156 } : All(PlainBlocks, PremiumBlocks))
                Img("Block_" + id, button.transform, x, 50, 60, 60).gameObject.SetActive(false);
            // The count sits 25 right of and 20 below the slot centre, with the Unlimited image
            // under it.
            slot.txt_Count = Txt("Count", button.transform, x + 25, 30);
            Img("Unlimited", slot.txt_Count.transform, x + 25, 30, 0, 0);
            slot.deleteIcon = Img("Delete", button.transform, x + 25, 75, 0, 0).gameObject;
            slot.deleteIcon.SetActive(false);
            ui.inventoryBlocks[i] = slot;
        }
        // Sets slot 1's block index and shows its Block_156 icon, the only icon that slot has.
        SetSlot(ui.inventoryBlocks[0], 156);
        // The sword, which the bonus level needs since it hides the hotbar.
        ui.defaultInventoryBtn = ui.inventoryBlocks[0].button;

        BuildMenu(ui, c);
        BuildMessageBoxes(ui, c);
        BuildPanels(ui, c);

        // The loading screen is made after every other panel.
        ui.loadingScreen = Panel("LoadingScreen", c);
        Txt("Text", ui.loadingScreen.transform, 640, 360);
        return ui;
    }

    static void BuildMenu(UI_Controller ui, Transform c)
    {
        ui.menuPanel = Panel("MenuPanel", c);
        Transform menu = ui.menuPanel.transform;
        Transform buttons = UI("Panel_Buttons", menu, 640, 680, 0, 0).transform;
        Btn("Btn_Close", buttons, 60, 680, () => ui.EnableMenu(false));
        Btn("Btn_Options", buttons, 190, 680, () => ui.EnableOptions(true));
        Btn("Btn_NewWorld", buttons, 320, 680, () => ui.EnableNewTerrain(true));
        Btn("Btn_SelectWorld", buttons, 450, 680, () => ui.EnableSelectTerrain(true));
        Btn("Btn_Shop", buttons, 580, 680, () => ui.EnableShop(true));
        Btn("Btn_FreeCoin", buttons, 710, 680, () => ui.msgBox_FreeCoins.SetActive(true));
        Btn("Btn_MoreGames", buttons, 840, 680, () => ui.OpenWebLink("https://example.com/more-games"));

        string[] tabs = { "Tab_Blocks", "Tab_Premium", "Tab_Skins" };
        ui.m_BlockTypeButtons = new Button[3];
        ui.m_BlocksScroll = new GameObject[3];
        ui.scrollView = new ScrollRect[3];
        for (int i = 0; i < 3; i++)
        {
            int tab = i;
            // tab is copied per pass so each listener keeps its own index. Tabs sit at y 560, 480
            // and 400.
            ui.m_BlockTypeButtons[i] = Btn(tabs[i], menu, 200, 560 - 80 * i, () => ui.SelectBlockType(tab));
            // Substring(4) strips "Tab_", leaving Blocks, Premium and Skins.
            Txt("Text", ui.m_BlockTypeButtons[i].transform, 200, 560 - 80 * i, tabs[i].Substring(4));
            GameObject scroll = Img(tabs[i].Replace("Tab", "Scroll"), menu, 700, 350, 600, 400).gameObject;
            ui.scrollView[i] = scroll.AddComponent<ScrollRect>();
            // The scrollbar is the scroll view's first child, which makes ScrollableList child 1
            // for the GetChild(1) lookups below.
            ui.scrollView[i].verticalScrollbar = UI("Scrollbar", scroll.transform, 1010, 350, 20, 400).AddComponent<Scrollbar>();
            ui.scrollView[i].verticalScrollbar.value = 1;
            UI("ScrollableList", scroll.transform, 700, 350, 600, 1600);
            ui.m_BlocksScroll[i] = scroll;
            // All three lists start hidden until a tab is chosen.
            scroll.SetActive(false);
        }
        // These buttons get no onClick listener. MoveUp and MoveDown get true when pressed and
        // false when released through Hold and the touch command.
        Hold[Btn("Btn_Up", menu, 1100, 450).gameObject] = ui.MoveUp;
        Hold[Btn("Btn_Down", menu, 1100, 250).gameObject] = ui.MoveDown;

        // Plain blocks, then premium blocks with their stock and price, then the skins.
        Transform list = ui.scrollView[0].transform.GetChild(1);
        for (int i = 0; i < PlainBlocks.Length; i++)
        {
            Button button = null;
            // Five per row: i = 7 gives x 500 + 100 * 2 = 700 and y 500 - 80 * 1 = 420.
            button = Btn("Btn_Block_" + PlainBlocks[i], list, 500 + 100 * (i % 5), 500 - 80 * (i / 5), () => ui.ChooseBlock(button.gameObject), 80, 70);
        }
        list = ui.scrollView[1].transform.GetChild(1);
        Txt("Title", list, 700, 520, "Premium");
        for (int i = 0; i < PremiumBlocks.Length; i++)
        {
            Button button = null;
            float x = 500 + 130 * i;
            button = Btn("Btn_Block_" + PremiumBlocks[i], list, x, 450, () => ui.ChoosePremiumBlock(button.gameObject), 110, 90);
            Transform info = UI("Info", button.transform, x, 450, 0, 0).transform;
            Txt("Text_Count", info, x - 30, 420, "0");
            Txt("Text_Price", info, x + 30, 420, PremiumPrices[i].ToString());
            // The queue fills in PremiumBlocks order, the same order as the prices.
            ui.queuePremiumBlocks.Add(button.transform);
        }
        list = ui.scrollView[2].transform.GetChild(1);
        for (int i = 1; i <= 52; i++)
        {
            Button button = null;
            // Six per row: skin 8 gives x 480 + 90 * 1 = 570 and y 500 - 90 * 1 = 410.
            float x = 480 + 90 * ((i - 1) % 6), y = 500 - 90 * ((i - 1) / 6);
            button = Btn("Btn_Character_" + i, list, x, y, () => ui.ChooseCharacter(button.gameObject), 80, 80);
            GameObject locked = UI("NeedToBuy", button.transform, x, y, 0, 0);
            // The price is 40 + 10 * i, so skin 2 costs 60 and skin 52 costs 560.
            Txt("Text_Price", locked.transform, x, y - 30, (40 + 10 * i).ToString());
            // Every skin but skin 1 starts with its NeedToBuy marker shown.
            locked.SetActive(i > 1);
        }
        ui.defaultBtn_Character = list.Find("Btn_Character_1").gameObject;
        // The selector starts under skin 1, the default skin.
        ui.skinSelector = Img("SkinSelector", list.Find("Btn_Character_1"), 480, 500, 0, 0).transform;
    }

    static void BuildMessageBoxes(UI_Controller ui, Transform c)
    {
        ui.msgBox_BuyOrAdd = Panel("MsgBox_BuyOrAdd", c);
        Transform box = ui.msgBox_BuyOrAdd.transform;
        Icons(box, PremiumBlocks, false);
        Txt("Text_Count", box, 640, 300, "0");
        Btn("Btn_Add", box, 520, 200, ui.AddBlockToInventory);
        Btn("Btn_Buy", box, 760, 200, ui.BuyMoreBlocks);
        Btn("Btn_Next", box, 900, 360, ui.NextPremiumBlock);
        Btn("Btn_Previous", box, 380, 360, ui.PreviousPremiumBlock);
        // Closing hides the shown icon before the box, so the next opening starts with no icon
        // active.
        Btn("Btn_Close", box, 900, 560, () => { ui.HideActiveIcon(ui.msgBox_BuyOrAdd.transform.Find("Icons")); ui.msgBox_BuyOrAdd.SetActive(false); });

        ui.msgBox_BuyPremiumBlocks = Panel("MsgBox_BuyPremiumBlocks", c);
        box = ui.msgBox_BuyPremiumBlocks.transform;
        // Lambdas capture the variable box, which is reassigned below; using buyBox keeps these
        // listeners pointed at this box.
        Transform buyBox = box;
        Icons(box, PremiumBlocks, false);
        InputField count = UI("InputField", UI("Item_Count", box, 640, 300, 0, 0).transform, 640, 300, 120, 50).AddComponent<InputField>();
        // The field takes at most three characters, such as 999.
        count.characterLimit = 3;
        // The typed text is ignored and the field itself is passed on, so the count is read from
        // it.
        count.onEndEdit.AddListener(value => ui.ChangePremiumBlockCount(count));
        Btn("Btn_Plus", box, 760, 300, () => ui.ChangePremiumBlockCount(true));
        Btn("Btn_Minus", box, 520, 300, () => ui.ChangePremiumBlockCount(false));
        // A buy also hides the shown icon and closes the box.
        Txt("Text", Btn("Btn_Buy", box, 640, 200, () => { ui.BuyPremiumBlocks(buyBox); ui.HideActiveIcon(buyBox.Find("Icons")); buyBox.gameObject.SetActive(false); }).transform, 640, 200);
        Btn("Btn_Close", box, 900, 560, () => { ui.HideActiveIcon(buyBox.Find("Icons")); buyBox.gameObject.SetActive(false); });

        ui.msgBox_BuySkins = Panel("MsgBox_BuySkins", c);
        box = ui.msgBox_BuySkins.transform;
        int[] skins = new int[52];
        for (int i = 0; i < 52; i++)
            skins[i] = i + 1;
        Icons(box, skins, true);
        // This button gets no listener.
        Btn("Btn_Selected", box, 640, 200);
        // Closing the box hides its icon, so the next skin shown is the only one.
        UnityAction closeSkins = () => { ui.HideActiveIcon(ui.msgBox_BuySkins.transform.Find("Icons")); ui.msgBox_BuySkins.SetActive(false); };
        Btn("Btn_Select", box, 640, 200, () => { ui.SelectCharacter(); closeSkins(); });
        Text price = Txt("Text", Btn("Btn_Buy", box, 640, 200).transform, 640, 200);
        // The listener is added after the button exists because it needs price, the Text created
        // under that button.
        box.Find("Btn_Buy").GetComponent<Button>().onClick.AddListener(() => { ui.BuySkin(price); closeSkins(); });
        Btn("Btn_Next", box, 900, 360, ui.NextCharacter);
        Btn("Btn_Previous", box, 380, 360, ui.PreviousCharacter);
        Btn("Btn_Close", box, 900, 560, closeSkins);

        ui.msgBox_FreeCoins = Panel("MsgBox_FreeCoins", c);
        box = ui.msgBox_FreeCoins.transform;
        // The box closes before the video or shop opens.
        Btn("Btn_Watch", box, 520, 300, () => { ui.msgBox_FreeCoins.SetActive(false); ui.ShowVideoAds(1); });
        Btn("Btn_Shop", box, 760, 300, () => { ui.msgBox_FreeCoins.SetActive(false); ui.EnableShop(true); });
        Btn("Btn_Close", box, 900, 560, () => ui.msgBox_FreeCoins.SetActive(false));

        ui.msgBox_NoEnoughCoins = Panel("MsgBox_NoEnoughCoins", c);
        ui.msgBox_VideoLoading = Panel("MsgBox_VideoLoading", c);
        ui.msgBox_VideoFailed = Panel("MsgBox_VideoFailed", c);
        Btn("Btn_Close", ui.msgBox_VideoFailed.transform, 900, 560, () => ui.msgBox_VideoFailed.SetActive(false));
        ui.quitPanel = Panel("QuitPanel", c);
        // CoinsInfo is made with UI, not Panel, so it is hidden by hand.
        ui.coinsInfo = UI("CoinsInfo", c, 640, 500, 0, 0);
        Txt("Text_Count", ui.coinsInfo.transform, 640, 500);
        ui.coinsInfo.SetActive(false);

        // GiftPanel is stored nowhere on ui. Btn_Gift finds it by name, and Btn_Collect captures
        // it.
        GameObject gift = Panel("GiftPanel", c);
        ui.m_GiftText = Txt("Text_Gift", gift.transform, 640, 420);
        ui.m_GiftMenuTimer = Txt("Text_Timer", gift.transform, 640, 360);
        Btn("Btn_Double", gift.transform, 520, 250, () => ui.ShowVideoAds(0));
        Btn("Btn_Collect", gift.transform, 760, 250, () => { ui.GetGiftRerawd(); gift.SetActive(false); });
    }

    static void BuildPanels(UI_Controller ui, Transform c)
    {
        ui.optionsPanel = Panel("OptionsPanel", c);
        Transform options = ui.optionsPanel.transform;
        // Sensitivity ranges 0.5 to 2, world size 1 to 6, and time 0 to 1.
        ui.sliderSensitivity = Slider("Slider_Sensitivity", options, 500, 0.5f, 2);
        ui.sliderWorldSize = Slider("Slider_WorldSize", options, 420, 1, 6);
        ui.sliderTime = Slider("Slider_Time", options, 340, 0, 1);
        // The new value is ignored; OnValChange gets no argument.
        ui.sliderTime.onValueChanged.AddListener(value => ui.OnValChange());
        Transform[] toggles = new Transform[6];
        string[] names = { "Toggle_Sound", "Toggle_Flying", "Toggle_Notifications", "Toggle_AutoSave", "Toggle_ThirdPerson", "Toggle_InverseRotation" };
        for (int i = 0; i < 6; i++)
        {
            Transform toggle = UI(names[i], options, 900, 600 - 60 * i, 0, 0).transform;
            // Btn_On and Btn_Off share one spot. Clicking On calls TurnOffButton and clicking Off
            // calls TurnOnButton, each with its own toggle.
            Btn("Btn_On", toggle, 900, 600 - 60 * i, () => ui.TurnOffButton(toggle));
            Btn("Btn_Off", toggle, 900, 600 - 60 * i, () => ui.TurnOnButton(toggle));
            toggles[i] = toggle;
        }
        ui.toggleSound = toggles[0];
        ui.toggleFlying = toggles[1];
        ui.toggleNotifications = toggles[2];
        ui.toggleAutoSave = toggles[3];
        ui.toggleThirdPerson = toggles[4];
        // The order of names maps toggles[0] to sound through toggles[5] to inverse rotation.
        ui.toggleInverseRotation = toggles[5];
        Btn("Btn_Save", options, 640, 100, ui.SaveOptions);

        ui.newTerrainPanel = Panel("NewTerrainPanel", c);
        Transform newTerrain = ui.newTerrainPanel.transform;
        ui.inputField_TerrainName = UI("InputField_Name", newTerrain, 640, 450, 300, 50).AddComponent<InputField>();
        ui.dropDown_TerrainType = UI("Dropdown_Type", newTerrain, 640, 370, 300, 50).AddComponent<Dropdown>();
        ui.dropDown_TerrainType.options.Add(new Dropdown.OptionData("Natural"));
        // Option 0 is Natural and 1 is Flat, so "set ... 1" picks Flat.
        ui.dropDown_TerrainType.options.Add(new Dropdown.OptionData("Flat"));
        ui.hint_TerrainName = Txt("Hint_Name", newTerrain, 640, 520, "Enter a name for the world").gameObject;
        ui.hint_TerrainName.SetActive(false);
        Btn("Btn_Create", newTerrain, 640, 250, ui.CreateNewTerrain);
        Btn("Btn_Close", newTerrain, 900, 600, () => ui.EnableNewTerrain(false));

        ui.selectTerrainPanel = Panel("SelectTerrainPanel", c);
        Transform select = ui.selectTerrainPanel.transform;
        for (int i = 0; i < 3; i++)
            ui.text_WorldNames[i] = Txt("Text_World_" + i, select, 400 + 240 * i, 400);
        Btn("Btn_Previous", select, 400, 300, ui.SelectPreviousWorld);
        Btn("Btn_Next", select, 880, 300, ui.SelectNextWorld);
        Btn("Btn_Load", select, 560, 200, ui.LoadSelectedWorld);
        Btn("Btn_Delete", select, 720, 200, ui.DeleteSelectedWorld);
        ui.hint_TerrainDelete = Txt("Hint_Delete", select, 640, 520, "The world you play can't be deleted").gameObject;
        ui.hint_TerrainDelete.SetActive(false);
        Btn("Btn_Close", select, 900, 600, () => ui.EnableSelectTerrain(false));

        ui.shopPanel = Panel("ShopPanel", c);
        for (int i = 1; i <= 7; i++)
        {
            int pack = i - 1;
            // pack runs 0 to 6 for Btn_InApp_01 to 07, copied per pass for its listener.
            Button button = Btn("Btn_InApp_0" + i, ui.shopPanel.transform, 200 + 140 * pack, 360, () => ui.BuyInApp(pack));
            // Every pack starts non-interactable, so click refuses it until the game enables it.
            button.interactable = false;
            Txt("Text", UI("Price", button.transform, 200 + 140 * pack, 320, 0, 0).transform, 200 + 140 * pack, 320);
        }
        ui.shopLoading = Panel("ShopLoading", ui.shopPanel.transform);
        Btn("Btn_Close", ui.shopPanel.transform, 900, 600, () => ui.EnableShop(false));

        // Made with UI, not Panel, so it is hidden by hand further down.
        ui.bonusLevelPanel = UI("BonusLevelPanel", c, 640, 360, 0, 0);
        Transform bonus = ui.bonusLevelPanel.transform;
        ui.img_Heart = Img("Img_Heart", bonus, 100, 680, 60, 60);
        ui.img_Heart.raycastTarget = false;
        ui.txt_WavesCount = Txt("Text_Waves", bonus, 640, 680);
        ui.txt_WaveInfo = Txt("Text_WaveInfo", bonus, 640, 500);
        Btn("Btn_Leave", bonus, 60, 600, ui.LeaveBonusLevel);
        ui.bonusLevelPanel.SetActive(false);

        ui.msgBox_BonusLevel = Panel("MsgBox_BonusLevel", c);
        Txt("Text_Info", ui.msgBox_BonusLevel.transform, 640, 450);
        Txt("Text_CoinCount", ui.msgBox_BonusLevel.transform, 640, 380);
        Btn("Btn_Play", ui.msgBox_BonusLevel.transform, 640, 250, ui.PlayBonusLevel);
        Btn("Btn_Close", ui.msgBox_BonusLevel.transform, 900, 560, () => ui.msgBox_BonusLevel.SetActive(false));

        ui.msgBox_BonusLevelResult = Panel("MsgBox_BonusLevelResult", c);
        Transform result = ui.msgBox_BonusLevelResult.transform;
        Txt("Text_Title", result, 640, 500);
        // Txt returns the label, whose transform parents the count so the count sits beside it.
        Txt("Text_Count", Txt("Text_Collected", result, 640, 420, "Collected").transform, 760, 420);
        Txt("Text_Count", Txt("Text_Bonus", result, 640, 360, "Bonus").transform, 760, 360);
        Btn("Btn_Leave", result, 640, 250, ui.LeaveBonusLevel);
    }

    static void BuildBonusLevel()
    {
        BonusLevel_Controller bonus = New("BonusLevel").AddComponent<BonusLevel_Controller>();
        GameObject coin = Prefab("Coin");
        // Coins are layer 2 triggers, layer 2 being the one Unity reserves for Ignore Raycast.
        coin.layer = 2;
        coin.AddComponent<BoxCollider>().isTrigger = true;
        coin.AddComponent<Coin_Controller>();

        GameObject enemy = Prefab("Enemy");
        // Resolves to 8, the index Build named at its start.
        enemy.layer = LayerMask.NameToLayer("Enemy");
        CharacterController controller = enemy.AddComponent<CharacterController>();
        controller.height = 1;
        controller.radius = 0.45f;
        Animator animator = enemy.AddComponent<Animator>();
        // The attack hits through an event halfway into its one-second clip.
        animator.AddClip("Attack", 1, Event(0.5f, "AttackToPlayer"));
        animator.AddClip("Walk", 1);
        animator.AddClip("Idle", 1);
        New("Mesh", enemy.transform);
        enemy.AddComponent<ColliderEventsSender>();
        Animal_Enemy_AI ai = enemy.AddComponent<Animal_Enemy_AI>();
        ai.attackDistance = 1.5f;
        ai.moveSpeed = 2;
        ai.pf_Coin = coin;
        // The enemy prefab is added to a list this code does not create.
        bonus.pf_Enemies.Add(enemy);
    }

    // Helpers that stand for the editor's object creation.

    static GameObject New(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the child keeps its local values instead of keeping its
        // world place.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        // Host.MakePrefab gets the object before any component is added.
        Host.MakePrefab(go);
        return go;
    }

    static GameObject Effect(string name, float lifeTime)
    {
        GameObject effect = Prefab(name);
        effect.layer = 2;
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<ParticleSystemRenderer>();
        Particle_Controller particle = effect.AddComponent<Particle_Controller>();
        // The effect removes itself after it plays, using the given lifetime.
        particle.destoryAfterEndPlay = true;
        particle.m_LifeTime = lifeTime;
        return effect;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    static AnimationEvent Event(float time, string function)
    {
        return new AnimationEvent { time = time, functionName = function };
    }

    static GameObject UI(string name, Transform parent, float x, float y, float width, float height)
    {
        GameObject go = New(name, parent);
        RectTransform rect = go.AddComponent<RectTransform>();
        // UI sets the world position after parenting, so x and y are screen pixels whatever the
        // parent is. That is why children repeat their parent's coordinates.
        rect.position = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(width, height);
        return go;
    }

    static Image Img(string name, Transform parent, float x, float y, float width, float height)
    {
        return UI(name, parent, x, y, width, height).AddComponent<Image>();
    }

    static Text Txt(string name, Transform parent, float x, float y, string text = "")
    {
        // Every label gets the same 100 by 30 rectangle.
        Text t = UI(name, parent, x, y, 100, 30).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, float x, float y, UnityAction onClick = null, float width = 120, float height = 50)
    {
        Button button = Img(name, parent, x, y, width, height).gameObject.AddComponent<Button>();
        // With no listener, as for the Hold buttons, the button is only a target.
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// A full-screen panel, hidden until the game opens it.
    /// </summary>
    static GameObject Panel(string name, Transform parent)
    {
        // Panel covers the whole screen and starts inactive.
        GameObject panel = Img(name, parent, 640, 360, 1280, 720).gameObject;
        panel.SetActive(false);
        return panel;
    }

    static Slider Slider(string name, Transform parent, float y, float min, float max)
    {
        // Every slider is centred at x 640 and is 400 by 40; only y varies.
        Slider slider = UI(name, parent, 640, y, 400, 40).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    static void Icons(Transform box, int[] ids, bool skins)
    {
        // HideActiveIcon receives this container. Each icon under it is Icon_ plus the id and
        // starts hidden.
        Transform icons = UI("Icons", box, 640, 450, 0, 0).transform;
        foreach (int id in ids)
        {
            GameObject icon = UI("Icon_" + id, icons, 640, 450, 0, 0);
            // Skins are labelled "Skin n"; block ids are labelled through BlockNames, so each id
            // must be listed there.
            Txt("Text", icon.transform, 640, 400, skins ? "Skin " + id : BlockNames[id]);
            icon.SetActive(false);
        }
    }

    static void SetSlot(UI_Controller.InventoryBlock slot, int id)
    {
        slot.blockIndex = id;
        // The slot must have a Block_ icon for that id, or Find returns null and SetActive throws.
        slot.button.transform.Find("Block_" + id).gameObject.SetActive(true);
    }

    static int[] All(int[] a, int[] b)
    {
        // a comes first, then b. That order sets the icon order in the hotbar and in
        // BlockInventory.
        int[] all = new int[a.Length + b.Length];
        a.CopyTo(all, 0);
        b.CopyTo(all, a.Length);
        return all;
    }

    /// <summary>
    /// A unit cube: corner i has x, y and z from its bits 0, 1 and 2.
    /// </summary>
    static Mesh CubeMesh()
    {
        Vector3[] corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
            corners[i] = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f);
        Mesh mesh = new Mesh();
        mesh.name = "Cube";
        mesh.vertices = corners;
        // All eight UVs are left at zero.
        mesh.uv = new Vector2[8];
        // 36 indices make 12 triangles, two for each of the six faces.
        mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        return mesh;
    }

}
