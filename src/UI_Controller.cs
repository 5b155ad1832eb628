/*
 * Runs the game's whole on-screen interface from one MonoBehaviour: the play HUD, the menu and
 * hotbar, options, creating and choosing worlds, the block and skin shop, the coin balance, the
 * timed gift and the bonus-level entry and HUD. Most UI state lives in the scene hierarchy itself.
 * Objects are found by name with FindChild, indices come from name suffixes such as "Btn_Block_N",
 * and counts and prices are read back from Text components. Awake restores coins, the gift and
 * bonus timestamps and purchases from ObscuredPrefs before Start applies options, rebuilds the
 * hotbar and picks a character, because the hotbar load reads the premium counts Awake wrote into
 * the shop buttons. Options go to PlayerPrefs, while coins, purchases and timers go to
 * ObscuredPrefs. Moving to another world or mode saves the world and coins, sets Global.loadType
 * and reloads scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TORVONO;
using TelsaVel;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

public class UI_Controller : MonoBehaviour
{
    /// <summary>
    /// One hotbar slot: its button, the delete icon shown in the menu, the count label and the
    /// block index it holds. A blockIndex of 0 marks the slot as empty, and every loop over the
    /// array starts at 1, so slot 0 is never cleared, saved or given a delete icon.
    /// </summary>
    [System.Serializable]
    public class InventoryBlock
    {
        public GameObject button;
        public GameObject deleteIcon;
        public Text txt_Count;
        public int blockIndex;

        /// <summary>
        /// An empty label, which is how regular blocks are shown, gives -1. Any other text goes
        /// through int.Parse, so the label must hold digits.
        /// </summary>
        public int Count
        {
            get
            {
                if (txt_Count.text == string.Empty)
                    return -1;

                return int.Parse(txt_Count.text);
            }
        }

        /// <summary>
        /// Only the exact text "0" turns red. The empty string used for regular blocks and every
        /// positive count turn green.
        /// </summary>
        public void SetTextCount(string value)
        {
            if (value == "0")
                txt_Count.color = Color.red;
            else
                txt_Count.color = Color.green;

            txt_Count.text = value;
        }
    }

    [Header("Shop")]
    public Button[] m_BlockTypeButtons;
    public GameObject[] m_BlocksScroll;

    [Header("Coins")]
    public Text m_CoinsText;
    public Text m_GiftText;
    public Text m_GiftMenuTimer;
    public Text m_MainmenuGiftTimer;

    [Header("Gameplay")]
    public GameObject mainPanel;
    public GameObject quitPanel;
    public GameObject coinsInfo;
    public GameObject loadingScreen;
    public string m_SurvivalLoadingText;
    public string m_NormalLoadingText;
    public GameObject msgBox_VideoLoading;
    public GameObject msgBox_VideoFailed;
    public GameObject waterEffect;
    public GameObject btn_Toggle;
    public Sprite iconToggleOn, iconToggleOff;
    public TouchIndicator touchIndicator;

    public GameObject inventoryButtons, inventorySelectIcon;
    public InventoryBlock[] inventoryBlocks;
    /// <summary>
    /// Index of the selected hotbar slot, or -1 when none is selected. GetCurrentInventoryBlock
    /// turns -1 into null.
    /// </summary>
    int currentInventoryBlockIndex = -1;
    /// <summary>
    /// Premium block buttons in the order the Next and Previous arrows walk through.
    /// currentQueuePBIndex points into this list.
    /// </summary>
    public List<Transform> queuePremiumBlocks = new List<Transform>();

    [Header("Menu")]
    public GameObject menuPanel;
    public GameObject defaultBtn_Block, defaultBtn_Character, defaultInventoryBtn;
    public Transform skinSelector;
    UnityEngine.UI.Image lastBtnCharacterImage;
    public Inventory inventory;
    public ScrollRect[] scrollView;
    public float scrollSpeed;
    
    public GameObject msgBox_BuyPremiumBlocks, msgBox_BuySkins, msgBox_NoEnoughCoins, msgBox_FreeCoins;
    public GameObject msgBox_BuyOrAdd;

    /// <summary>
    /// The "Info" child of the premium block last shown and the "NeedToBuy" lock of the character
    /// last shown. The buy, add and count methods read prices and counts from these, so one must be
    /// set before those calls.
    /// </summary>
    GameObject currentPemiumBlockInfo, currentCharacterLock;

    [Header("Options")]
    public GameObject optionsPanel;
    public Slider sliderSensitivity;
    public Slider sliderWorldSize;
    public Slider sliderTime;
    public Transform toggleSound, toggleFlying, toggleNotifications, toggleAutoSave, toggleThirdPerson, toggleInverseRotation;
    public DayNightCycle m_DayNightCycle;

    [Header("New Terrain")]
    public GameObject newTerrainPanel;
    public GameObject hint_TerrainName;
    public InputField inputField_TerrainName;
    public Dropdown dropDown_TerrainType;

    [Header("Select Terrain")]
    public GameObject selectTerrainPanel;
    public GameObject hint_TerrainDelete;

    [Header("Shop")]
    public GameObject shopPanel;
    public GameObject shopLoading;

    [Header("Bonus Level")]
    public GameObject bonusLevelPanel;
    public Image img_Heart;
    public Text txt_WavesCount;
    public Text txt_WaveInfo;
    public Text txt_MainmenuBonusTimer;
    public GameObject msgBox_BonusLevel;
    public GameObject msgBox_BonusLevelResult;
    public Animator damageEffectAnim;

    SoundController soundController;
    public Text[] text_WorldNames = new Text[3];
    string[] worldNames;
    bool bReinitMouse;
    int currentWorldIndex;

    /// <summary>
    /// The coin balance, kept as an ObscuredInt. After any change, AddCoins(0, false) or a direct
    /// AddCoins call refreshes the label, and only SaveCoins or an explicit SetInt writes it to
    /// prefs.
    /// </summary>
    ObscuredInt m_Coins = 0;
    int m_GiftedCoins;
    /// <summary>
    /// Multipliers on the random cooldowns. Each collected gift raises m_GiftCounter by one, so
    /// later gifts in the same session wait longer.
    /// </summary>
    int m_GiftCounter = 1, m_BonusCounter = 1;

    int currentBlockIndex, currentCharacterIndex;
    int activeIconIndex;
    int currentQueuePBIndex;

    bool bToggleTurnedOn;

    /// <summary>
    /// Moments when the next gift and the next bonus level unlock, saved as text under GiftTakeTime
    /// and BonusTakeTime.
    /// </summary>
    internal System.DateTime m_GiftAvailableTime, m_BonusAvailableTime;

    readonly string m_PremiumBlocksSaveKey = "PremiumBlocks";
    readonly string m_CharactersSaveKey = "Characters";
    /// <summary>
    /// Index of the shop tab now shown. It also picks the scroll view that the hold-to-scroll
    /// buttons move.
    /// </summary>
    int m_OldBlockType;
    List<int> m_BoughtCharacters;

    string[] m_CoinPrices;

    void Awake()
    {
        // Keeps the device screen from sleeping while this scene is running.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Other classes reach this instance through Global.uiController. It is set in Awake so it
        // exists before any Start method runs.
        Global.uiController = this;
        // Tampering found in the protected prefs is sent to the same handler as the memory
        // detector, from the first read of the saves on.
        ObscuredPrefs.onAlterationDetected = OnCheaterDetected;

        // A missing key gives 0 coins. AddCoins with 0 adds nothing and only writes the balance
        // into the label.
        m_Coins = ObscuredPrefs.GetInt("Coins", 0);
        AddCoins(0, false);

        // On first run the gift is available at once, and the stamp is saved so later runs take
        // the else branch and parse it.
        if (!ObscuredPrefs.HasKey("GiftTakeTime"))
        {
            m_GiftAvailableTime = System.DateTime.Now;
            ObscuredPrefs.SetString("GiftTakeTime", m_GiftAvailableTime.ToString());
        }
        else
        {
            // The stamp was written by DateTime.ToString and is parsed back by Convert.ToDateTime,
            // both in the current culture's format.
            m_GiftAvailableTime = System.Convert.ToDateTime(ObscuredPrefs.GetString("GiftTakeTime"));
        }
        if (!ObscuredPrefs.HasKey("BonusTakeTime"))
        {
            m_BonusAvailableTime = System.DateTime.Now;
            ObscuredPrefs.SetString("BonusTakeTime", m_BonusAvailableTime.ToString());
        }
        else
        {
            m_BonusAvailableTime = System.Convert.ToDateTime(ObscuredPrefs.GetString("BonusTakeTime"));
        }

        // Each countdown refreshes its label once a minute until its unlock time passes, then
        // enables its button and stops.
        StartCoroutine(UpdateGiftTimer());
        StartCoroutine(UpdateBonusTimer());

        // Purchases are restored into the shop buttons and the owned-skin list here, before
        // Start's LoadInventory and Initialize read them.
        GetBoughtPremiumBlocks();
        GetBoughtCharacters();
    }

    void Start()
    {
        // The bonus level has no saved hotbar, so the inventory file is read only for new and
        // existing worlds.
        if (Global.loadType != Global.LoadType.Bonus)
        {
            LoadInventory();
        }
        Initialize();

        menuPanel.transform.FindChild("Panel_Buttons").FindChild("Btn_Shop").gameObject.SetActive(false);
        menuPanel.transform.FindChild("Panel_Buttons").FindChild("Btn_FreeCoin").gameObject.SetActive(true);

        // In bonus mode the bonus HUD replaces the normal controls: the toggle, bonus, menu and
        // gift buttons and the hotbar are hidden.
        if (Global.loadType == Global.LoadType.Bonus)
        {
            bonusLevelPanel.SetActive(true);
            mainPanel.transform.FindChild("Btn_Toggle").gameObject.SetActive(false);
            mainPanel.transform.FindChild("Btn_BonusLevel").gameObject.SetActive(false);
            mainPanel.transform.FindChild("Btn_Menu").gameObject.SetActive(false);
            mainPanel.transform.FindChild("Btn_Gift").gameObject.SetActive(false);
            inventoryButtons.SetActive(false);
        }

        // Fetched after Initialize, which plays no sounds. The buy methods, called later from
        // buttons, need it.
        soundController = GetComponent<SoundController>();

        // Selects the default slot so a block is held from the start. ChooseInventoryBlock ignores
        // the call if that slot is empty.
        if (defaultInventoryBtn != null)
            ChooseInventoryBlock(defaultInventoryBtn);

        // Builds the world list. The carousel labels are filled only if the loaded world's folder
        // is found.
        InitializeSelectableTerrains();

        //Cheat detector
        ObscuredCheatingDetector.StartDetection(OnCheaterDetected);

        //Rate us
        Invoke("RateUs", Random.Range(8, 15));
    }

    /// <summary>
    /// Applies saved options to the toggles, sliders, character and shop tab. Each key has a
    /// default used when it is missing, for example sound and inverse rotation default on, flying
    /// and third person off.
    /// </summary>
    void Initialize()
    {
        //Options
        if (PlayerPrefs.GetInt("AudioOn", 1) == 1)
        {
            TurnOnButton(toggleSound);
        }
        else
        {
            TurnOffButton(toggleSound);
        }

        if (PlayerPrefs.GetInt("Flying", 0) == 1)
        {
            TurnOnButton(toggleFlying);
        }
        else
        {
            TurnOffButton(toggleFlying);
        }

        if (PlayerPrefs.GetInt("Notifications", 1) == 1)
        {
            TurnOnButton(toggleNotifications);
        }
        else
        {
            TurnOffButton(toggleNotifications);
        }

        if (PlayerPrefs.GetInt("ThirdPerson", 0) == 1)
        {
            TurnOnButton(toggleThirdPerson);
        }
        else
        {
            TurnOffButton(toggleThirdPerson);
        }

        if (PlayerPrefs.GetInt("InverseRotation", 1) == 1)
        {
            TurnOnButton(toggleInverseRotation);
        }
        else
        {
            TurnOffButton(toggleInverseRotation);
        }

        // Sensitivity defaults to the slider midpoint. For example, a 0.5 to 2 slider gives 1.25,
        // and that value also scales the player's sensitivity.
        sliderSensitivity.value = PlayerPrefs.GetFloat("Sensitivity", (sliderSensitivity.minValue + sliderSensitivity.maxValue) / 2);
        Global.playerController.MultiplySensitivity(sliderSensitivity.value);

        // On first run the engine's spawn distance is clamped into the slider range and saved. For
        // example, 12 with a 2 to 8 range becomes 8. After this the key always exists for the next
        // lines.
        if (!PlayerPrefs.HasKey("WorldSize"))
        {
            if (Engine.EngineInstance.lChunkSpawnDistance < sliderWorldSize.minValue)
                Engine.EngineInstance.lChunkSpawnDistance = (int)sliderWorldSize.minValue;
            else if (Engine.EngineInstance.lChunkSpawnDistance > sliderWorldSize.maxValue)
                Engine.EngineInstance.lChunkSpawnDistance = (int)sliderWorldSize.maxValue;

            PlayerPrefs.SetInt("WorldSize", Engine.EngineInstance.lChunkSpawnDistance);
        }

        Engine.ChunkSpawnDistance = PlayerPrefs.GetInt("WorldSize");
        sliderWorldSize.value = PlayerPrefs.GetInt("WorldSize");

        // With no saved character, the id is the third '_' part of the default button's name, so
        // "Btn_Character_3" gives 3. A failed parse leaves 0.
        if (!ObscuredPrefs.HasKey("SelectedCharacterID"))
        {
            string[] temp = defaultBtn_Character.name.Split('_');
            int id = 0;
            int.TryParse(temp[2], out id);
            SetCharacter(defaultBtn_Character, (ushort)id);
        }
        else
        {
            // The saved id must match an existing "Btn_Character_<id>" under the skins list,
            // because the lookup is dereferenced with .gameObject at once.
            int id = ObscuredPrefs.GetInt("SelectedCharacterID");
            GameObject btn_Character = scrollView[2].transform.FindChild("ScrollableList").FindChild("Btn_Character_" + id).gameObject;
            SetCharacter(btn_Character, (ushort)id);
        }

        // bToggleTurnedOn starts false, so TurnOnToggle(true) passes its equality check and sets
        // the "on" sprite. The toggle stays non-interactable until EnableToggle(true) is called.
        EnableToggle(false);
        TurnOnToggle(true);

        // m_OldBlockType starts at 0, so this first call resets tab 0 and then highlights it
        // again.
        SelectBlockType(0);
    }

    /// <summary>
    /// Called once through Invoke, 8 to 14 seconds after Start, since integer Random.Range excludes
    /// its upper bound of 15. It prompts only when the rating helper says to and the network is
    /// available.
    /// </summary>
    void RateUs()
    {
        if (UniRate.Instance.ShouldPromptForRating())
        {
            UniRate.Instance.PromptIfNetworkAvailable();
        }
    }

    /// <summary>
    /// Shared by the prefs alteration callback set in Awake and the memory detector started in
    /// Start. It only writes a log line.
    /// </summary>
    void OnCheaterDetected()
    {
        Debug.Log("Cheater Detected!");
    }

    /// <summary>
    /// The menu and the main HUD panel are shown one at a time. The hotbar stays visible in both,
    /// and the delete icons appear only while the menu is open.
    /// </summary>
    public void EnableMenu(bool enable)
    {
        mainPanel.SetActive(!enable);
        menuPanel.SetActive(enable);
        EnableInventoryButtons(true, enable);
    }

    /// <summary>
    /// Starts at 1, so slot 0 never gets a delete icon.
    /// </summary>
    void EnableInventoryButtons(bool enable, bool enableDeleteIcon)
    {
        inventoryButtons.SetActive(enable);
        for (int i = 1; i < inventoryBlocks.Length; i++)
            inventoryBlocks[i].deleteIcon.SetActive(enableDeleteIcon);
    }

    /// <summary>
    /// Handles a tap on a hotbar slot. In the menu it clears the slot; during play it selects the
    /// slot and hands its block to the inventory.
    /// </summary>
    public void ChooseInventoryBlock(GameObject btn)
    {
        string[] temp = btn.name.Split('_');
        ushort index = 0;
        // The slot number is the second '_' part of the button name and is one-based: "Btn_3"
        // becomes index 2. A name giving 0, or one that fails to parse, decrements the ushort to
        // 65535, and the length check below rejects it.
        ushort.TryParse(temp[1], out index);
        index--;

        if (index < 0 || index >= inventoryBlocks.Length)
            return;

        // A tap on an empty slot does nothing in either mode.
        if (inventoryBlocks[index].blockIndex == 0)
            return;

        if (menuPanel.activeSelf)
        {
            // Slot 0 cannot be cleared from the menu.
            if (index == 0)
                return;

            // If the cleared slot was selected, the selection drops to -1 so
            // GetCurrentInventoryBlock returns null.
            if (index == currentInventoryBlockIndex)
            {
                inventorySelectIcon.SetActive(false);
                currentInventoryBlockIndex = -1;
            }

            // The block's icon is found through the old blockIndex, so it must be hidden before
            // blockIndex is reset to 0.
            inventoryBlocks[index].button.transform.FindChild("Block_" + (inventoryBlocks[index].blockIndex)).gameObject.SetActive(false);
            inventoryBlocks[index].blockIndex = 0;
            inventoryBlocks[index].SetTextCount(string.Empty);
            // The label's first child is shown again, the same state ChooseBlock gives regular
            // blocks, while AddBlockToInventory hides it for premium blocks.
            inventoryBlocks[index].txt_Count.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            currentInventoryBlockIndex = index;
            inventorySelectIcon.SetActive(true);
            // The selection frame is moved onto the tapped slot, and the held block follows the
            // slot's block index.
            inventorySelectIcon.transform.position = inventoryBlocks[currentInventoryBlockIndex].button.transform.position;
            inventory.SetHeldBlock((ushort)inventoryBlocks[currentInventoryBlockIndex].blockIndex);
        }
    }

    public InventoryBlock GetCurrentInventoryBlock()
    {
        if (currentInventoryBlockIndex == -1)
            return null;

        return inventoryBlocks[currentInventoryBlockIndex];
    }

    /// <summary>
    /// Hides the popup icon named by activeIconIndex, so it must run before activeIconIndex is set
    /// to the next item. A missing icon is ignored.
    /// </summary>
    public void HideActiveIcon(Transform icons)
    {
        Transform tr = icons.FindChild("Icon_" + activeIconIndex);
        if (tr != null)
        {
            tr.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds a regular block to the hotbar. The index is the third '_' part of the name, so
    /// "Btn_Block_12" gives 12. GetInventoryBlock returns null when the block is already in a slot
    /// or every slot is full, and then nothing changes.
    /// </summary>
    public void ChooseBlock(GameObject btn_Block)
    {
        string[] temp = btn_Block.name.Split('_');
        ushort blockIndex = 0;
        ushort.TryParse(temp[2], out blockIndex);

        InventoryBlock inventoryBlock = GetInventoryBlock(blockIndex);

        if (inventoryBlock != null)
        {
            inventoryBlock.button.transform.FindChild("Block_" + (blockIndex)).gameObject.SetActive(true);
            inventoryBlock.blockIndex = blockIndex;
            // Regular blocks carry an empty count label, so their Count reads -1.
            inventoryBlock.SetTextCount(string.Empty);
            inventoryBlock.txt_Count.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Records the block index, the block's place in the Next/Previous queue and its Info child,
    /// then opens the buy-or-add popup. If the button is not in the queue, currentQueuePBIndex
    /// keeps its earlier value.
    /// </summary>
    public void ChoosePremiumBlock(GameObject btn_Block)
    {
        string[] temp = btn_Block.name.Split('_');
        currentBlockIndex = 0;
        int.TryParse(temp[2], out currentBlockIndex);

        for (int i = 0; i < queuePremiumBlocks.Count; i++)
        {
            if (queuePremiumBlocks[i] == btn_Block.transform)
            {
                currentQueuePBIndex = i;
                break;
            }
        }

        currentPemiumBlockInfo = btn_Block.transform.FindChild("Info").gameObject;

        ShowPremiumBlock();
    }

    /// <summary>
    /// Plus and minus buttons for the purchase quantity. The count stays between 1 and 999, and the
    /// total price and its colour are recomputed.
    /// </summary>
    public void ChangePremiumBlockCount(bool increase)
    {
        int count = 1;
        InputField txt_Count = msgBox_BuyPremiumBlocks.transform.FindChild("Item_Count").FindChild("InputField").GetComponent<InputField>();
        Text txt_BuyPrice = msgBox_BuyPremiumBlocks.transform.FindChild("Btn_Buy").FindChild("Text").GetComponent<Text>();
        int price = 0;

        count = int.Parse(txt_Count.text);
        price = int.Parse(currentPemiumBlockInfo.transform.FindChild("Text_Price").GetComponent<Text>().text);

        if (increase)
        {
            if (count < 999)
                count++;
        }
        else
        {
            if (count > 1)
                count--;
        }

        // The character limit is raised by one around the write and then restored, so the field
        // holds the new number in full.
        txt_Count.characterLimit++;
        txt_Count.text = count.ToString();
        txt_Count.characterLimit--;

        // Total is unit price times count, for example 25 × 4 = 100. Red only signals that the
        // total is above the balance; BuyPremiumBlocks does the real check.
        txt_BuyPrice.text = (price * count).ToString();

        if (price * count > m_Coins)
            txt_BuyPrice.color = Color.red;
        else
            txt_BuyPrice.color = Color.white;
    }

    /// <summary>
    /// Called when the quantity is typed. An unreadable or non-positive entry becomes 1, and there
    /// is no upper clamp here beyond the field's own character limit.
    /// </summary>
    public void ChangePremiumBlockCount(InputField inpField)
    {
        int count = 1;
        Text txt_BuyPrice = msgBox_BuyPremiumBlocks.transform.FindChild("Btn_Buy").FindChild("Text").GetComponent<Text>();
        int price = 0;

        price = int.Parse(currentPemiumBlockInfo.transform.FindChild("Text_Price").GetComponent<Text>().text);

        // An empty or unreadable field counts as 0.
        int.TryParse(inpField.text, out count);

        if (count < 1)
            count = 1;

        // Writing the number back normalises the field, for example "" becomes "1" and "007"
        // becomes "7".
        inpField.text = count.ToString();

        txt_BuyPrice.text = (price * count).ToString();

        if (price * count > m_Coins)
            txt_BuyPrice.color = Color.red;
        else
            txt_BuyPrice.color = Color.white;
    }

    /// <summary>
    /// Opens the quantity popup for the current premium block at count 1. The buy label starts at
    /// the unit price, and activeIconIndex is set so this icon can be hidden later.
    /// </summary>
    public void BuyMoreBlocks()
    {
        msgBox_BuyPremiumBlocks.SetActive(true);
        msgBox_BuyPremiumBlocks.transform.FindChild("Btn_Buy").FindChild("Text").GetComponent<Text>().text = currentPemiumBlockInfo.transform.FindChild("Text_Price").GetComponent<Text>().text;
        msgBox_BuyPremiumBlocks.transform.FindChild("Icons").FindChild("Icon_" + currentBlockIndex).gameObject.SetActive(true);

        activeIconIndex = currentBlockIndex;

        InputField inpField = msgBox_BuyPremiumBlocks.transform.FindChild("Item_Count").FindChild("InputField").GetComponent<InputField>();
        inpField.text = "1";

        // Runs the typed-count path once so the price and its colour match the count of 1.
        ChangePremiumBlockCount(inpField);
    }

    /// <summary>
    /// Puts the current premium block into the first free slot, showing its owned count and hiding
    /// the label's first child to mark it premium. Afterwards GetInventoryBlock returns null for
    /// this block, so the refresh below disables the Add button.
    /// </summary>
    public void AddBlockToInventory()
    {
        InventoryBlock inventoryBlock = GetInventoryBlock(currentBlockIndex);

        if (inventoryBlock != null)
        {
            inventoryBlock.button.transform.FindChild("Block_" + (currentBlockIndex)).gameObject.SetActive(true);
            inventoryBlock.blockIndex = currentBlockIndex;

            Text txt_Count = currentPemiumBlockInfo.transform.FindChild("Text_Count").GetComponent<Text>();
            inventoryBlock.SetTextCount(txt_Count.text);
            inventoryBlock.txt_Count.transform.GetChild(0).gameObject.SetActive(false);
        }

        UpdateBuyOrAddButtonInteractable();
    }

    /// <summary>
    /// Adds value, which may be negative, to a premium block's owned count on its shop button,
    /// clamping at 0: 3 + (-5) gives 0. It changes only the label; SaveBoughtPremiumBlocks persists
    /// the counts.
    /// </summary>
    public void AddPremiumBlockCount(int blockIndex, int value)
    {
        Transform tr_BtnPremiumBlock = scrollView[1].transform.GetChild(1).FindChild("Btn_Block_" + blockIndex);
        Text textCount = tr_BtnPremiumBlock.transform.FindChild("Info").FindChild("Text_Count").GetComponent<Text>();
        int count = int.Parse(textCount.text) + value;

        if (count < 0)
            count = 0;

        textCount.text = count.ToString();

        // Mirrors the new count into the hotbar slot holding this block. The break stops at the
        // first match, which is the only one because GetInventoryBlock rejects duplicates.
        for (int i = 1; i < inventoryBlocks.Length; i++)
        {
            if (inventoryBlocks[i].blockIndex == blockIndex)
            {
                inventoryBlocks[i].SetTextCount(textCount.text);

                // When the count reaches 0 the slot is emptied, the selection cleared and the
                // player's current block set to -1.
                if (int.Parse(textCount.text) == 0)
                {
                    inventorySelectIcon.SetActive(false);
                    currentInventoryBlockIndex = -1;

                    inventoryBlocks[i].button.transform.FindChild("Block_" + (inventoryBlocks[i].blockIndex)).gameObject.SetActive(false);
                    inventoryBlocks[i].blockIndex = 0;
                    inventoryBlocks[i].SetTextCount(string.Empty);
                    inventoryBlocks[i].txt_Count.transform.GetChild(0).gameObject.SetActive(true);

                    Global.playerController.SetCurrentBlock(-1);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Buys the quantity shown in the popup.
    /// </summary>
    public void BuyPremiumBlocks(Transform tr_MsgBox)
    {
        //Buy block
        int totalPrice = 0;
        // The total is read back from the buy button's label, so it is whatever
        // ChangePremiumBlockCount last wrote. An unreadable label gives 0.
        int.TryParse(tr_MsgBox.transform.FindChild("Btn_Buy").FindChild("Text").GetComponent<Text>().text, out totalPrice);

        // The cost is taken from the balance and written to prefs right away.
        if (totalPrice <= m_Coins)
        {
            m_Coins -= totalPrice;
            ObscuredPrefs.SetInt("Coins", m_Coins);
            AddCoins(0, false);

            soundController.PlaySound(1);

            {
                // The block index comes from the name of the Info object's parent, which is the
                // block button.
                string[] temp = currentPemiumBlockInfo.transform.parent.gameObject.name.Split('_');
                int blockIndex = int.Parse(temp[2]);
                // The bought quantity is parsed from the same input field that priced the
                // purchase.
                int value = int.Parse(tr_MsgBox.transform.FindChild("Item_Count").FindChild("InputField").GetComponent<InputField>().text);

                AddPremiumBlockCount(blockIndex, value);
                
                // The buy-or-add popup is shown again with the new owned count, so Add can become
                // interactable.
                msgBox_BuyOrAdd.transform.FindChild("Text_Count").GetComponent<Text>().text = currentPemiumBlockInfo.transform.FindChild("Text_Count").GetComponent<Text>().text;
                msgBox_BuyOrAdd.SetActive(true);

                UpdateBuyOrAddButtonInteractable();

                //Flurry
                Dictionary<string, string> param = new Dictionary<string, string>();
                // The analytics name is the text of the first child of the currently shown icon.
                param.Add("Name", msgBox_BuyOrAdd.transform.FindChild("Icons").FindChild("Icon_" + activeIconIndex).GetChild(0).GetComponent<Text>().text);
                param.Add("Count", value.ToString());
                FlurryAnalyticsHelper.m_Instance.LogEvent("Block Purchased", param);
            }
        }
        else//Show free coins msg box
        {
            // When the balance is too short, the popup icon is hidden, the error sound plays and
            // the free-coins box opens.
            HideActiveIcon(msgBox_BuyOrAdd.transform.FindChild("Icons"));

            soundController.PlaySound(0);
            msgBox_FreeCoins.SetActive(true);
        }
    }

    /// <summary>
    /// Steps to the next queued premium block and stops at the last one. The index is parsed again
    /// from the queued button's name.
    /// </summary>
    public void NextPremiumBlock()
    {
        if (currentQueuePBIndex < queuePremiumBlocks.Count - 1)
            currentQueuePBIndex++;

        string[] temp = queuePremiumBlocks[currentQueuePBIndex].name.Split('_');
        currentBlockIndex = 0;
        int.TryParse(temp[2], out currentBlockIndex);

        currentPemiumBlockInfo = queuePremiumBlocks[currentQueuePBIndex].FindChild("Info").gameObject;

        ShowPremiumBlock();
    }

    /// <summary>
    /// Steps back through the queue and stops at index 0.
    /// </summary>
    public void PreviousPremiumBlock()
    {
        if (currentQueuePBIndex > 0)
            currentQueuePBIndex--;

        string[] temp = queuePremiumBlocks[currentQueuePBIndex].name.Split('_');
        currentBlockIndex = 0;
        int.TryParse(temp[2], out currentBlockIndex);

        currentPemiumBlockInfo = queuePremiumBlocks[currentQueuePBIndex].FindChild("Info").gameObject;

        ShowPremiumBlock();
    }

    /// <summary>
    /// Add is enabled only when the owned count is above 0 and GetInventoryBlock finds a free slot,
    /// which also means the block is not already in the hotbar.
    /// </summary>
    void UpdateBuyOrAddButtonInteractable()
    {
        InventoryBlock inventoryBlock = GetInventoryBlock(currentBlockIndex);

        if(int.Parse(msgBox_BuyOrAdd.transform.FindChild("Text_Count").GetComponent<Text>().text) > 0 && inventoryBlock != null)
            msgBox_BuyOrAdd.transform.FindChild("Btn_Add").GetComponent<Button>().interactable = true;
        else
            msgBox_BuyOrAdd.transform.FindChild("Btn_Add").GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Shows the current premium block in the popup: it hides the old icon, shows the new one with
    /// its owned count, sets the Add button and turns off the arrow at a queue end.
    /// </summary>
    void ShowPremiumBlock()
    {
        if (!msgBox_BuyOrAdd.activeSelf)
            msgBox_BuyOrAdd.SetActive(true);

        HideActiveIcon(msgBox_BuyOrAdd.transform.FindChild("Icons"));
        msgBox_BuyOrAdd.transform.FindChild("Text_Count").GetComponent<Text>().text = currentPemiumBlockInfo.transform.FindChild("Text_Count").GetComponent<Text>().text;
        msgBox_BuyOrAdd.transform.FindChild("Icons").FindChild("Icon_" + currentBlockIndex).gameObject.SetActive(true);

        activeIconIndex = currentBlockIndex;
        UpdateBuyOrAddButtonInteractable();

        msgBox_BuyOrAdd.transform.FindChild("Btn_Next").GetComponent<Button>().interactable = true;
        msgBox_BuyOrAdd.transform.FindChild("Btn_Previous").GetComponent<Button>().interactable = true;

        if (currentQueuePBIndex == queuePremiumBlocks.Count - 1)
            msgBox_BuyOrAdd.transform.FindChild("Btn_Next").GetComponent<Button>().interactable = false;
        else if (currentQueuePBIndex == 0)
            msgBox_BuyOrAdd.transform.FindChild("Btn_Previous").GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// The index is the third '_' part of the button name. The button's "NeedToBuy" child is active
    /// while the skin is not owned.
    /// </summary>
    public void ChooseCharacter(GameObject btn_Character)
    {
        string[] temp = btn_Character.name.Split('_');
        currentCharacterIndex = 0;
        int.TryParse(temp[2], out currentCharacterIndex);

        currentCharacterLock = btn_Character.transform.FindChild("NeedToBuy").gameObject;

        ShowCharacter();
    }

    /// <summary>
    /// Shows one of three states in the skin popup: locked shows Buy with the price from the lock
    /// object, the saved selected id shows Selected, and any other owned skin shows Select.
    /// </summary>
    void ShowCharacter()
    {
        if (!msgBox_BuySkins.activeSelf)
            msgBox_BuySkins.SetActive(true);

        HideActiveIcon(msgBox_BuySkins.transform.FindChild("Icons"));
        msgBox_BuySkins.transform.FindChild("Icons").FindChild("Icon_" + currentCharacterIndex).gameObject.SetActive(true);
        activeIconIndex = currentCharacterIndex;
        
        if (currentCharacterLock.activeSelf)
        {
            msgBox_BuySkins.transform.FindChild("Btn_Selected").gameObject.SetActive(false);
            msgBox_BuySkins.transform.FindChild("Btn_Select").gameObject.SetActive(false);
            msgBox_BuySkins.transform.FindChild("Btn_Buy").gameObject.SetActive(true);
            msgBox_BuySkins.transform.FindChild("Btn_Buy").FindChild("Text").GetComponent<Text>().text = currentCharacterLock.transform.FindChild("Text_Price").GetComponent<Text>().text;
        }
        else if (ObscuredPrefs.GetInt("SelectedCharacterID") == currentCharacterIndex)
        {
            msgBox_BuySkins.transform.FindChild("Btn_Selected").gameObject.SetActive(true);
            msgBox_BuySkins.transform.FindChild("Btn_Select").gameObject.SetActive(false);
            msgBox_BuySkins.transform.FindChild("Btn_Buy").gameObject.SetActive(false);
        }
        else
        {
            msgBox_BuySkins.transform.FindChild("Btn_Selected").gameObject.SetActive(false);
            msgBox_BuySkins.transform.FindChild("Btn_Select").gameObject.SetActive(true);
            msgBox_BuySkins.transform.FindChild("Btn_Buy").gameObject.SetActive(false);
        }

        msgBox_BuySkins.transform.FindChild("Btn_Next").GetComponent<Button>().interactable = true;
        msgBox_BuySkins.transform.FindChild("Btn_Previous").GetComponent<Button>().interactable = true;

        // 1 and 52 are the same bounds NextCharacter and PreviousCharacter clamp to.
        if (currentCharacterIndex == 52)
            msgBox_BuySkins.transform.FindChild("Btn_Next").GetComponent<Button>().interactable = false;
        else if (currentCharacterIndex == 1)
            msgBox_BuySkins.transform.FindChild("Btn_Previous").GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Moves to the next character up to 52. A button named "Btn_Character_&lt;n&gt;" must exist
    /// for each step, because its lock is looked up by name.
    /// </summary>
    public void NextCharacter()
    {
        if (currentCharacterIndex < 52)
            currentCharacterIndex++;

        currentCharacterLock = scrollView[2].transform.FindChild("ScrollableList").FindChild("Btn_Character_" + currentCharacterIndex).FindChild("NeedToBuy").gameObject;

        ShowCharacter();
    }

    public void PreviousCharacter()
    {
        if (currentCharacterIndex > 1)
            currentCharacterIndex--;

        currentCharacterLock = scrollView[2].transform.FindChild("ScrollableList").FindChild("Btn_Character_" + currentCharacterIndex).FindChild("NeedToBuy").gameObject;

        ShowCharacter();
    }

    public void SelectCharacter()
    {
        GameObject btn = scrollView[2].transform.FindChild("ScrollableList").FindChild("Btn_Character_" + currentCharacterIndex).gameObject;

        if (btn != null)
            SetCharacter(btn, (ushort)currentCharacterIndex);
    }

    /// <summary>
    /// Buys the skin now shown, at the price on the given label. On success it saves the balance,
    /// adds the id to the owned list, saves the whole list, removes the lock and selects the skin.
    /// </summary>
    public void BuySkin(Text txt_Price)
    {
        int totalPrice = 0;
        int.TryParse(txt_Price.text, out totalPrice);

        if (totalPrice <= m_Coins)
        {
            m_Coins -= totalPrice;
            ObscuredPrefs.SetInt("Coins", m_Coins);
            AddCoins(0, false);

            soundController.PlaySound(1);

            m_BoughtCharacters.Add(currentCharacterIndex);
            SetBoughtCharacters();

            currentCharacterLock.SetActive(false);
            SetCharacter(currentCharacterLock.transform.parent.gameObject, (ushort)currentCharacterIndex);

            Debug.Log("Buy Skin. Skin ID: " + currentCharacterIndex);

            //Flurry
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("Name", msgBox_BuySkins.transform.FindChild("Icons").FindChild("Icon_" + activeIconIndex).GetChild(0).GetComponent<Text>().text);
            param.Add("Count", "1");
            // Logged under the same event name as block purchases, with a count of 1.
            FlurryAnalyticsHelper.m_Instance.LogEvent("Block Purchased", param);

        }
        else//Show free coins msg box
        {
            soundController.PlaySound(0);
            msgBox_FreeCoins.SetActive(true);
        }
    }

    /// <summary>
    /// Finds where a block can go. It scans slots 1 and up and returns null as soon as the block is
    /// already present; otherwise it returns the first empty slot, or null when none is empty. For
    /// slots [x, 5, 0, 7, 0], index 7 gives null and index 9 gives slot 2.
    /// </summary>
    InventoryBlock GetInventoryBlock(int index)
    {
        InventoryBlock inventoryBlock = null;

        for (int i = 1; i < inventoryBlocks.Length; i++)
        {
            if (inventoryBlocks[i].blockIndex == index)
            {
                return null;
            }

            if (inventoryBlock == null && inventoryBlocks[i].blockIndex == 0)
            {
                inventoryBlock = inventoryBlocks[i];
            }
        }

        return inventoryBlock;
    }

    /// <summary>
    /// Applies the skin to the player and moves the selection frame under the button's image, at
    /// its local origin. The id is saved so ShowCharacter can tell which skin is selected.
    /// </summary>
    void SetCharacter(GameObject btn_Character, ushort index)
    {
        Global.playerController.SetThirdPersonCharacter(index);

        lastBtnCharacterImage = btn_Character.GetComponent<UnityEngine.UI.Image>();
        skinSelector.SetParent(lastBtnCharacterImage.transform);
        skinSelector.localPosition = Vector3.zero;
		ObscuredPrefs.SetInt("SelectedCharacterID", index);
    }

    /// <summary>
    /// Hides or shows an image through its alpha alone, keeping the object active.
    /// </summary>
    void EnableImage(bool enable, Image img)
    {
        if (img == null)
            return;

        Color c = img.color;
        c.a = enable ? 1 : 0;
        img.color = c;
    }

    /// <summary>
    /// Called on press and release of the scroll-up button. A press scrolls once and starts the
    /// repeat, cancelling any downward repeat, and a release cancels the upward repeat.
    /// </summary>
    public void MoveUp(bool move)
    {
        if (move)
        {
            TopBlocks();
            CancelInvoke("BottonBlocks");
        }
        else
        {
            CancelInvoke("TopBlocks");
        }
    }

    public void MoveDown(bool move)
    {
        if (move)
        {
            BottonBlocks();
            CancelInvoke("TopBlocks");
        }
        else
        {
            CancelInvoke("BottonBlocks");
        }
    }

    /// <summary>
    /// Scrolls one step in proportion to viewport height over content height: 400 / 1600 = 0.25,
    /// times scrollSpeed and the frame time. It keeps re-invoking itself every deltaTime seconds
    /// until MoveUp(false) or MoveDown(true) cancels it.
    /// </summary>
    void TopBlocks()
    {
        float backgroundRectTransformHeight = scrollView[m_OldBlockType].GetComponent<RectTransform>().sizeDelta.y;
        float contentRectTransformHeight = scrollView[m_OldBlockType].transform.FindChild("ScrollableList").GetComponent<RectTransform>().sizeDelta.y;

        float normalizedHeight = backgroundRectTransformHeight / contentRectTransformHeight;

        scrollView[m_OldBlockType].verticalScrollbar.value += normalizedHeight * scrollSpeed * Time.deltaTime;
        Invoke("TopBlocks", Time.deltaTime);
    }

    /// <summary>
    /// The downward counterpart of TopBlocks, with the same step and the same self-repeat.
    /// </summary>
    void BottonBlocks()
    {
        float backgroundRectTransformHeight = scrollView[m_OldBlockType].GetComponent<RectTransform>().sizeDelta.y;
        float contentRectTransformHeight = scrollView[m_OldBlockType].transform.FindChild("ScrollableList").GetComponent<RectTransform>().sizeDelta.y;

        float normalizedHeight = backgroundRectTransformHeight / contentRectTransformHeight;

        scrollView[m_OldBlockType].verticalScrollbar.value -= normalizedHeight * scrollSpeed * Time.deltaTime;
        Invoke("BottonBlocks", Time.deltaTime);
    }

    /// <summary>
    /// Saves the hotbar for the current world as one char per slot from slot 1, whose code is the
    /// block index. For example, blocks 3, 0 and 12 become the chars with codes 3, 0 and 12.
    /// </summary>
    public void SaveInventory()
    {
        if (!Directory.Exists(Engine.WorldPath))
            Directory.CreateDirectory(Engine.WorldPath);

        string data = string.Empty;

        using (StringWriter textWriter = new StringWriter())
        {
            for (int i = 1; i < inventoryBlocks.Length; i++)
                textWriter.Write((char)inventoryBlocks[i].blockIndex);

            data = textWriter.ToString();
            textWriter.Flush();
        }

        Global.WriteFile(Engine.WorldPath + "Inventory.pix", data);
    }

    /// <summary>
    /// Rebuilds the hotbar from the saved chars in slot order. Code 0 (empty) and -1 (past the end
    /// of the data) are both skipped.
    /// </summary>
    public void LoadInventory()
    {

        if (File.Exists(Engine.WorldPath + "Inventory.pix"))
        {
            string data = Global.ReadFile(Engine.WorldPath + "Inventory.pix");

            using (StringReader textReader = new StringReader(data))
            {
                for (int i = 1; i < inventoryBlocks.Length; i++)
                {
                    int blockIndex = textReader.Read();

                    if (blockIndex > 0)
                    {
                        Transform tr_BtnBlock = null;
                        
                        // Each index is looked up first among regular blocks and then among
                        // premium blocks. Both paths take the first empty slot, so with empty
                        // slots a saved gap closes up: saved [0, 5] puts block 5 into slot 1.
                        tr_BtnBlock = scrollView[0].transform.GetChild(1).FindChild("Btn_Block_" + blockIndex);

                        if (tr_BtnBlock != null)
                        {
                            ChooseBlock(tr_BtnBlock.gameObject);
                        }
                        else
                        {
                            tr_BtnBlock = scrollView[1].transform.GetChild(1).FindChild("Btn_Block_" + blockIndex);

                            if (tr_BtnBlock != null)
                            {
                                // Premium blocks need currentBlockIndex and the Info object set
                                // first, because AddBlockToInventory reads both.
                                currentBlockIndex = blockIndex;
                                currentPemiumBlockInfo = tr_BtnBlock.transform.FindChild("Info").gameObject;
                                AddBlockToInventory();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the On button, hides Off and applies the setting to its global at once. Nothing is
    /// written to prefs until SaveOptions.
    /// </summary>
    public void TurnOnButton(Transform parent)
    {
        parent.FindChild("Btn_On").gameObject.SetActive(true);
        parent.FindChild("Btn_Off").gameObject.SetActive(false);

        if (parent == toggleSound)
        {
            Global.bAudioOn = true;
        }
        else if (parent == toggleFlying)
        {
            Global.playerController.bCanFly = true;
        }
        else if (parent == toggleNotifications)
        {
            Engine.m_CanSendPush = true;
        }
        else if (parent == toggleThirdPerson)
        {
            // Third person also makes the inverse-rotation buttons interactable, and TurnOffButton
            // disables them again for first person.
            Global.playerController.SetCameraMode(PlayerController.CameraMode.ThirdPerson);
            toggleInverseRotation.FindChild("Btn_On").GetComponent<Button>().interactable = true;
            toggleInverseRotation.FindChild("Btn_Off").GetComponent<Button>().interactable = true;
        }
        else if (parent == toggleInverseRotation)
        {
            Global.bInverseRotation = true;
        }
    }

    public void OpenWebLink(string _Link)
    {
        Application.OpenURL(_Link);
    }

    public void TurnOffButton(Transform parent)
    {
        parent.FindChild("Btn_On").gameObject.SetActive(false);
        parent.FindChild("Btn_Off").gameObject.SetActive(true);

        if (parent == toggleSound)
        {
            Global.bAudioOn = false;
        }
        else if (parent == toggleFlying)
        {
            Global.playerController.bCanFly = false;
        }
        else if (parent == toggleNotifications)
        {
            Engine.m_CanSendPush = false;
        }
        else if (parent == toggleThirdPerson)
        {
            Global.playerController.SetCameraMode(PlayerController.CameraMode.FirstPerson);
            toggleInverseRotation.FindChild("Btn_On").GetComponent<Button>().interactable = false;
            toggleInverseRotation.FindChild("Btn_Off").GetComponent<Button>().interactable = false;
        }
        else if (parent == toggleInverseRotation)
        {
            Global.bInverseRotation = false;
        }
    }

    /// <summary>
    /// Reads the values back from the live globals and sliders rather than from the buttons, saves
    /// them, applies sensitivity and world size, then closes the options panel.
    /// </summary>
    public void SaveOptions()
    {
		PlayerPrefs.SetInt("AudioOn", Global.bAudioOn ? 1 : 0);
        PlayerPrefs.SetInt("Flying", Global.playerController.bCanFly ? 1 : 0);
        PlayerPrefs.SetInt("Notifications", Engine.m_CanSendPush ? 1 : 0);
        PlayerPrefs.SetInt("ThirdPerson", Global.playerController.cameraMode == PlayerController.CameraMode.ThirdPerson ? 1 : 0);
		PlayerPrefs.SetInt("InverseRotation", Global.bInverseRotation ? 1 : 0);
        PlayerPrefs.SetFloat("Sensitivity", sliderSensitivity.value);
        Global.playerController.MultiplySensitivity(sliderSensitivity.value);

        PlayerPrefs.SetInt("WorldSize", (int)sliderWorldSize.value);
        Engine.ChunkSpawnDistance = (int)sliderWorldSize.value;

        EnableOptions(false);
    }

    /// <summary>
    /// Does nothing when there is no toggle button or when its interactable state already matches.
    /// </summary>
    public void EnableToggle(bool enable)
    {
        if (btn_Toggle == null)
            return;

        if (enable == btn_Toggle.GetComponent<Button>().interactable)
            return;

        btn_Toggle.GetComponent<Button>().interactable = enable;
    }

    /// <summary>
    /// The sprite changes only when the requested state differs from the stored one.
    /// </summary>
    public void TurnOnToggle(bool value)
    {
        if (bToggleTurnedOn == value)
            return;

        bToggleTurnedOn = value;

        if (value)
        {
            btn_Toggle.transform.FindChild("Image").GetComponent<Image>().sprite = iconToggleOn;
        }
        else
        {
            btn_Toggle.transform.FindChild("Image").GetComponent<Image>().sprite = iconToggleOff;
        }
    }

    /// <summary>
    /// The time slider is synced to the current time of day on both open and close, and the hotbar
    /// is hidden while options are open.
    /// </summary>
    public void EnableOptions(bool enable)
    {
        sliderTime.value = m_DayNightCycle.currentTimeOfDay;

        optionsPanel.SetActive(enable);
        menuPanel.SetActive(!enable);
        EnableInventoryButtons(!enable, !enable);
    }

    public void OnValChange()
    {
        m_DayNightCycle.currentTimeOfDay = sliderTime.value;
    }

    /// <summary>
    /// Swaps the menu for the new-world panel and clears the name field each time.
    /// </summary>
    public void EnableNewTerrain(bool enable)
    {
        menuPanel.SetActive(!enable);
        newTerrainPanel.SetActive(enable);
        EnableInventoryButtons(!enable, !enable);

        inputField_TerrainName.text = string.Empty;
    }

    /// <summary>
    /// Creates a world from the typed name and the terrain dropdown.
    /// </summary>
    public void CreateNewTerrain()
    {
        if (IsEmptyString(inputField_TerrainName.text))
        {
            // The hint is deactivated and then reactivated so anything that runs when it is
            // enabled starts again on each failed try.
            hint_TerrainName.SetActive(false);
            hint_TerrainName.SetActive(true);
        }
        else
        {
            // The current world is saved and the name, terrain type, load type and coins are
            // stored before scene 0 reloads and rebuilds everything.
            Engine.SaveWorldInstant();

            TelsaVel.Engine.TerrainType = dropDown_TerrainType.value;
            PlayerPrefs.SetString("WorldName", inputField_TerrainName.text);
            Global.loadType = Global.LoadType.New;
            SaveCoins();
            SceneManager.LoadScene(0);
        }
    }

    /// <summary>
    /// A string counts as blank only if it is null, empty or made of spaces: "   " is blank and "
    /// a" is not. Tabs count as content.
    /// </summary>
    bool IsEmptyString(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return true;
        }

        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] != ' ')
                return false;
        }

        return true;
    }

    /// <summary>
    /// Each folder under the data path is one world. The name is the path with the data path and
    /// one separator cut off, so "Root/Alpha" under "Root" gives "Alpha". The order is whatever
    /// Directory.GetDirectories returns.
    /// </summary>
    void InitializeSelectableTerrains()
    {
        if (!Directory.Exists(TelsaVel.Engine.DataPath))
            Directory.CreateDirectory(TelsaVel.Engine.DataPath);

        string[] wn = Directory.GetDirectories(TelsaVel.Engine.DataPath);
        worldNames = new string[wn.Length];

        for (int i = 0; i < worldNames.Length; i++)
        {
            worldNames[i] = wn[i].Substring(TelsaVel.Engine.DataPath.Length + 1);
        }

        // The carousel is filled only when the loaded world is in the list. Otherwise
        // currentWorldIndex and the labels keep their earlier values.
        for (int i = 0; i < worldNames.Length; i++)
        {
            if (worldNames[i] == TelsaVel.Engine.WorldName)
            {
                currentWorldIndex = i;
                SelectCurrentWorld();
            }
        }
    }

    /// <summary>
    /// Fills the previous, current and next labels, leaving an end blank. With names [A, B, C] and
    /// index 0, the labels read "", "A", "B".
    /// </summary>
    void SelectCurrentWorld()
    {
        if (currentWorldIndex > 0)
        {
            text_WorldNames[0].text = worldNames[currentWorldIndex - 1];
        }
        else
        {
            text_WorldNames[0].text = string.Empty;
        }

        text_WorldNames[1].text = worldNames[currentWorldIndex];

        if (currentWorldIndex < worldNames.Length - 1)
        {
            text_WorldNames[2].text = worldNames[currentWorldIndex + 1];
        }
        else
        {
            text_WorldNames[2].text = string.Empty;
        }
    }

    /// <summary>
    /// Steps back one world, stopping at 0.
    /// </summary>
    public void SelectPreviousWorld()
    {
        currentWorldIndex--;

        if (currentWorldIndex < 0)
        {
            currentWorldIndex = 0;
        }

        SelectCurrentWorld();
    }

    /// <summary>
    /// Steps forward one world, stopping at the last entry.
    /// </summary>
    public void SelectNextWorld()
    {
        currentWorldIndex++;

        if (currentWorldIndex > worldNames.Length - 1)
        {
            currentWorldIndex = worldNames.Length - 1;
        }

        SelectCurrentWorld();
    }

    public void EnableSelectTerrain(bool enable)
    {
        menuPanel.SetActive(!enable);
        selectTerrainPanel.SetActive(enable);
        EnableInventoryButtons(!enable, !enable);

        if (enable)
        {
            InitializeSelectableTerrains();
        }
    }

    /// <summary>
    /// The middle label's name becomes the world to open on the next scene load.
    /// </summary>
    public void LoadSelectedWorld()
    {
        Engine.SaveWorldInstant();

        PlayerPrefs.SetString("WorldName", text_WorldNames[1].text);
        Global.loadType = Global.LoadType.Existed;
        SaveCoins();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The open world cannot be deleted, and trying shows the hint again. Any other world's folder
    /// is deleted with its contents and the list is rebuilt.
    /// </summary>
    public void DeleteSelectedWorld()
    {
        if (text_WorldNames[1].text == TelsaVel.Engine.WorldName)
        {
            hint_TerrainDelete.SetActive(false);
            hint_TerrainDelete.SetActive(true);
        }
        else
        {
            Directory.Delete(Engine.DataPath + "/" + text_WorldNames[1].text, true);
            InitializeSelectableTerrains();
        }
    }

    /// <summary>
    /// With canDouble true this rolls a new gift and starts its cooldown. With false it doubles the
    /// rolled amount and disables the double button. Coins are added only later, by GetGiftRerawd.
    /// </summary>
    public void GetGift(bool canDouble)
    {
        if (canDouble)
        {
            TORVONO.FlurryAnalyticsHelper.m_Instance.SendEvent("Gift Clicked");

            // 10 to 19 coins. The cooldown is 5 to 9 minutes times m_GiftCounter, so a roll of 7
            // with counter 2 gives 14 minutes.
            m_GiftedCoins = Random.Range(10, 20);

            int val = Random.Range(5, 10) * m_GiftCounter;

            m_GiftMenuTimer.text = "Next Gift In " + val.ToString() + " Min";
            m_GiftAvailableTime = System.DateTime.Now.AddMinutes(val);
            ObscuredPrefs.SetString("GiftTakeTime", m_GiftAvailableTime.ToString());

            // A fresh countdown starts from the new unlock time.
            StartCoroutine(UpdateGiftTimer());

            Debug.Log("Gift. Coin count: ");
        }
        else
        {
            m_GiftMenuTimer.transform.parent.FindChild("Btn_Double").GetComponent<Button>().interactable = false;
            // Doubling happens once per gift; GetGiftRerawd re-enables the button.
            m_GiftedCoins *= 2;

            Debug.Log("Double Gift. Coin count: " + m_GiftedCoins.ToString());
        }

        m_GiftText.text = "You Won <color=yellow>" + m_GiftedCoins.ToString() + "</color>";
    }

    /// <summary>
    /// Passes the id to the ad manager; id 1 is also logged as the free gift.
    /// </summary>
    public void ShowVideoAds(int _ID)
    {
        AdsManager.instance.ShowRewardVideo(_ID);

        if (_ID == 1)
        {
            Debug.Log("Clicked On Free Gift");
        }
    }

    /// <summary>
    /// Adds count, which may be negative, and refreshes the label. Saving is left to SaveCoins or a
    /// direct SetInt. With showReward the coin popup shows the amount.
    /// </summary>
    public void AddCoins(int count, bool showReward)
    {
        m_Coins += count;

        m_CoinsText.text = "" + m_Coins;

        if (showReward)
            ShowCoinsInfo(count);
    }

    /// <summary>
    /// Writes the balance and flushes the protected prefs. Called before each scene load and when
    /// the app pauses.
    /// </summary>
    public void SaveCoins()
    {
        ObscuredPrefs.SetInt("Coins", m_Coins);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// When the unlock time has passed, the menu gift button is enabled, the label is cleared and
    /// the coroutine ends.
    /// </summary>
    IEnumerator UpdateGiftTimer()
    {
        System.TimeSpan dif = m_GiftAvailableTime.Subtract(System.DateTime.Now);

        if (dif.TotalSeconds <= 0)
        {
            m_MainmenuGiftTimer.transform.parent.GetComponent<Button>().interactable = true;
            m_MainmenuGiftTimer.text = string.Empty;
            yield break;
        }

        m_MainmenuGiftTimer.transform.parent.GetComponent<Button>().interactable = false;
        // Minutes are rounded up, so 4 minutes 10 seconds shows "5 Min".
        m_MainmenuGiftTimer.text = System.Math.Ceiling(dif.TotalMinutes) + " Min";

        yield return new WaitForSeconds(60);

        // After a minute it starts a new copy of itself, which checks the time again.
        StartCoroutine(UpdateGiftTimer());
    }


    /// <summary>
    /// Raises the gift counter for the next cooldown, re-enables doubling and pays out the rolled
    /// coins with the popup.
    /// </summary>
    public void GetGiftRerawd()
    {
        m_GiftCounter++;

        m_GiftMenuTimer.transform.parent.FindChild("Btn_Double").GetComponent<Button>().interactable = true;

        AddCoins(m_GiftedCoins, true);
    }

    /// <summary>
    /// Shows the coin popup with the amount and hides it after 2 seconds. A popup already open is
    /// hidden first.
    /// </summary>
    public void ShowCoinsInfo(int count)
    {
        if (coinsInfo.activeSelf)
            HideCoinsInfo();

        coinsInfo.SetActive(true);
        coinsInfo.transform.FindChild("Text_Count").GetComponent<Text>().text = count.ToString();

        Invoke("HideCoinsInfo", 2);
    }

    void HideCoinsInfo()
    {
        coinsInfo.SetActive(false);
    }

    /// <summary>
    /// The balance is saved when the app pauses. On resume the countdowns start again so the shown
    /// minutes catch up with the time spent away.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveCoins();

            StopCoroutine(UpdateGiftTimer());
            StopCoroutine(UpdateBonusTimer());
        }
        else
        {
            StartCoroutine(UpdateGiftTimer());
            StartCoroutine(UpdateBonusTimer());
        }
    }

    /// <summary>
    /// Swaps the menu for the shop panel and hides the hotbar while the shop is open.
    /// </summary>
    public void EnableShop(bool enable)
    {
        menuPanel.SetActive(!enable);
        shopPanel.SetActive(enable);
        EnableInventoryButtons(!enable, !enable);
    }

    /// <summary>
    /// Prices come from the purchase controller, one per product. Button names are "Btn_InApp_0"
    /// plus i + 1, so i = 2 looks up "Btn_InApp_03". An empty price leaves that button as it was.
    /// </summary>
    public void InitShop()
    {
        IAPController.Instance.GetIAP(out m_CoinPrices);
        for (int i = 0; i < m_CoinPrices.Length; i++)
        {
            if (m_CoinPrices[i].Length > 0)
            {
                Button b = shopPanel.transform.FindChild("Btn_InApp_0" + (i + 1)).GetComponent<Button>();
                if (b != null)
                {
                    b.interactable = true;
                    b.transform.FindChild("Price").GetChild(0).GetComponent<Text>().text = m_CoinPrices[i];
                }
            }
        }
    }

    public void BuyInApp(int id)
    {
        StartCoroutine(IE_BuyInApp(id));
    }

    /// <summary>
    /// Waits 0.15 seconds before asking the purchase controller to buy the product.
    /// </summary>
    IEnumerator IE_BuyInApp(int id)
    {
        yield return new WaitForSeconds(0.15f);
        IAPController.Instance.BuyConsumable(id);
    }

    public void EnableShopLoading(bool enable)
    {
        if (shopLoading != null)
            shopLoading.SetActive(enable);
    }

    /// <summary>
    /// Resets the old tab's button to normal scale and white text and hides its list, then enlarges
    /// the new one to 1.2 with green text and shows it. The new id becomes m_OldBlockType for the
    /// next switch and for scrolling.
    /// </summary>
    public void SelectBlockType(int _ID)
    {
        m_BlockTypeButtons[m_OldBlockType].transform.localScale = Vector3.one;
        m_BlockTypeButtons[m_OldBlockType].transform.GetChild(0).GetComponent<Text>().color = Color.white;
        m_BlocksScroll[m_OldBlockType].SetActive(false);

        m_BlockTypeButtons[_ID].transform.localScale = Vector3.one * 1.2f;
        m_BlockTypeButtons[_ID].transform.GetChild(0).GetComponent<Text>().color = Color.green;
        m_BlocksScroll[_ID].SetActive(true);

        m_OldBlockType = _ID;
    }

    /// <summary>
    /// Owned premium counts are saved as "index_count" pairs joined by commas. "12_5,14_2" sets
    /// Btn_Block_12 to 5 and Btn_Block_14 to 2. An empty string leaves the shop's own labels
    /// unchanged.
    /// </summary>
    void GetBoughtPremiumBlocks()
    {
        if (!ObscuredPrefs.HasKey(m_PremiumBlocksSaveKey))
        {
            ObscuredPrefs.SetString(m_PremiumBlocksSaveKey, string.Empty);
        }

        string s = ObscuredPrefs.GetString(m_PremiumBlocksSaveKey);

        if (s.Length == 0)
            return;

        Transform tr = scrollView[1].transform.GetChild(1);
        string[] infos = s.Split(',');

        for (int i = 0; i < infos.Length; i++)
        {
            string[] info = infos[i].Split('_');
            tr.FindChild("Btn_Block_" + info[0]).FindChild("Info").FindChild("Text_Count").GetComponent<Text>().text = info[1];
        }
    }

    /// <summary>
    /// Child 0 of the list is skipped, as are empty and zero counts, so those are not saved. Counts
    /// 5, 0 and 2 on blocks 12, 13 and 14 save as "12_5,14_2".
    /// </summary>
    public void SaveBoughtPremiumBlocks()
    {
        Transform tr = scrollView[1].transform.GetChild(1);
        string s = string.Empty;

        for (int i = 1; i < tr.childCount; i++)
        {
            Transform blockButtonTr = tr.GetChild(i);

            Text txt_Count = blockButtonTr.FindChild("Info").FindChild("Text_Count").GetComponent<Text>();

            if (txt_Count.text == string.Empty || txt_Count.text == "0")
                continue;

            if (s.Length > 0)
                s += ",";

            string[] temp = blockButtonTr.gameObject.name.Split('_');
            s += temp[2] + "_" + txt_Count.text;
        }

        ObscuredPrefs.SetString(m_PremiumBlocksSaveKey, s);
    }

    /// <summary>
    /// The owned list is rebuilt on each load. The saved text has a trailing comma, so "3,7,"
    /// splits into "3", "7" and "". The empty part parses to 0 and the &gt; 0 check drops it. Each
    /// owned id also removes its button's lock.
    /// </summary>
    void GetBoughtCharacters()
    {
        if (!ObscuredPrefs.HasKey(m_CharactersSaveKey))
        {
            ObscuredPrefs.SetString(m_CharactersSaveKey, string.Empty);
        }

        string s = ObscuredPrefs.GetString(m_CharactersSaveKey);
        m_BoughtCharacters = new List<int>();

        if (s.Length == 0)
            return;

        string[] infos = s.Split(',');

        Transform tr = scrollView[2].transform.FindChild("ScrollableList");

        foreach (var item in infos)
        {
            int characterId = -1;
            int.TryParse(item, out characterId);

            if (characterId > 0)
            {
                m_BoughtCharacters.Add(characterId);

                Transform btnTr = tr.FindChild("Btn_Character_" + item);
                if (btnTr != null)
                {
                    btnTr.FindChild("NeedToBuy").gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Writes every id followed by a comma, so [3, 7] becomes "3,7,". GetBoughtCharacters drops the
    /// empty last part.
    /// </summary>
    void SetBoughtCharacters()
    {
        string s = string.Empty;

        foreach (var item in m_BoughtCharacters)
        {
            s += item + ",";
        }

        ObscuredPrefs.SetString(m_CharactersSaveKey, s);
    }

    /// <summary>
    /// Same cycle as the gift countdown, but for the bonus-level button.
    /// </summary>
    IEnumerator UpdateBonusTimer()
    {
        System.TimeSpan dif = m_BonusAvailableTime.Subtract(System.DateTime.Now);

        if (dif.TotalSeconds <= 0)
        {
            txt_MainmenuBonusTimer.transform.parent.GetComponent<Button>().interactable = true;
            txt_MainmenuBonusTimer.text = string.Empty;
            yield break;
        }

        txt_MainmenuBonusTimer.transform.parent.GetComponent<Button>().interactable = false;
        txt_MainmenuBonusTimer.text = System.Math.Ceiling(dif.TotalMinutes) + " Min";

        yield return new WaitForSeconds(60);

        StartCoroutine(UpdateBonusTimer());
    }

    /// <summary>
    /// Starts the bonus level. The next one unlocks after 15 to 29 minutes times m_BonusCounter,
    /// for example 20 × 1 = 20 minutes. The world and coins are saved and load type Bonus is set,
    /// which Start reads to skip the hotbar and hide the normal controls.
    /// </summary>
    public void PlayBonusLevel()
    {
        TORVONO.FlurryAnalyticsHelper.m_Instance.SendEvent("Survival Clicked");

        loadingScreen.transform.GetChild(0).GetComponent<Text>().text = m_SurvivalLoadingText;

        int val = UnityEngine.Random.Range(15, 30) * m_BonusCounter;
        m_BonusAvailableTime = System.DateTime.Now.AddMinutes(val);
        ObscuredPrefs.SetString("BonusTakeTime", m_BonusAvailableTime.ToString());

        StartCoroutine(UpdateBonusTimer());

        Engine.SaveWorldInstant();

        TelsaVel.Engine.TerrainType = 0;
        Global.loadType = Global.LoadType.Bonus;
        SaveCoins();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Returns to the saved world, saving coins and resetting the bonus generator before the scene
    /// reloads.
    /// </summary>
    public void LeaveBonusLevel()
    {
        Global.loadType = Global.LoadType.Existed;
        SaveCoins();
        Global.bonusLevelController.ResetGeneration();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Fill amount for the heart image, where 0 is empty and 1 is full.
    /// </summary>
    public void SetHealthBar(float value)
    {
        img_Heart.fillAmount = value;
    }

    public void ShowWaveInfo(string info)
    {
        txt_WaveInfo.text = info;
    }

    public void ShowBonusLevelMessage()
    {
        Global.bonusLevelController.GenerateBonusLevelInfo();
        msgBox_BonusLevel.SetActive(true);
    }

    /// <summary>
    /// Only displays the result: title and colour by outcome, coins collected from the bonus
    /// controller and the given bonus. It adds no coins.
    /// </summary>
    public void ShowBonusLevelResult(bool completed, float bonusCoins)
    {
        msgBox_BonusLevelResult.SetActive(true);

        Text txt_Title = msgBox_BonusLevelResult.transform.FindChild("Text_Title").GetComponent<Text>();

        if (completed)
        {
            txt_Title.text = "Achievement Completed!";
            txt_Title.color = Color.green;
        }
        else
        {
            txt_Title.text = "Achievement Faild!";
            txt_Title.color = Color.red;
        }

        msgBox_BonusLevelResult.transform.FindChild("Text_Collected").FindChild("Text_Count").GetComponent<Text>().text = "- " + Global.bonusLevelController.m_CollectedCoinCount.ToString();
        msgBox_BonusLevelResult.transform.FindChild("Text_Bonus").FindChild("Text_Count").GetComponent<Text>().text = "- " + bonusCoins.ToString();
    }

    /// <summary>
    /// Plays the damage animation from its start on layer 0 for every hit, and turns the indicator
    /// child to the given angle around the screen's z axis.
    /// </summary>
    public void ShowDamageEffect(float indicatorAngle)
    {
        damageEffectAnim.Play("DamageEffect", 0, 0);

        damageEffectAnim.transform.GetChild(0).eulerAngles = Vector3.forward * indicatorAngle;
    }
}
