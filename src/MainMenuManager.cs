/*
 * Runs the title screen as a state machine over MenuStates. Start fills the settings widgets from
 * GameManager, AudioManager and LanguageManager, builds the paged level-select grid, and adjusts
 * the main menu to saved story and winter progress. Update then reads Rewired player 0 each frame
 * and, for the current state, handles cancel, tab, page, repeat-step input, legal scrolling and
 * the amulet code sequence. SwitchMenuState is the central place where state changes: it sets the
 * Animator parameters that move the panels, toggles settings tabs and queues a delayed highlight
 * for controller users. PlayButtonPressed picks the world and level to resume, and
 * WaitAndLoadLevel loads the scene after a fade.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Linq;
using System.IO;
using FMODUnity;
using Rewired;
using TMPro;

public class MainMenuManager : MonoBehaviour
{
    #region Declarations
    //
    public enum MenuStates
    {
        /// <summary>
        /// The int overload of SwitchMenuState casts plain ints to these values, so reordering or
        /// inserting members changes what an int target means. MainMenu is 0, which also makes it
        /// the starting value of menuState.
        /// </summary>
        MainMenu,
        LevelSelect,
        SettingsMain,
        Legal,
        LevelSelected,
        SettingsReset,
        LegalDecline,
        SettingsControls,
        SettingsAudio,
        SettingsLegal,
        LegalToS,
        LegalPP,
        Quit,
        SettingsGame,
        Achievements
    }
    /// <summary>
    /// Starts as MainMenu, the enum's zero value. Only SwitchMenuState and the horizontal stepping
    /// in the LevelSelected branch of Update change it.
    /// </summary>
    private MenuStates menuState;
    [Header("Default Buttons")]
    [SerializeField]
    private Button levelsButton;
    [SerializeField]
    private Button settingsButton;
    [SerializeField]
    private Button winterButton;
    [SerializeField]
    private Button achievementsButton;
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private GameObject storyCompleteTag;
    [SerializeField]
    private GameObject winterCompleteTag;
    [Header("Highlight Buttons")]
    [SerializeField]
    private Selectable settingsAudioHighlight;
    [SerializeField]
    private Selectable mainMenuHighlightButton;
    [SerializeField]
    private Selectable winterHighlightButton;
    [SerializeField]
    private Selectable quitButton;
    [SerializeField]
    private Selectable legalHighlight;
    [SerializeField]
    private Selectable legalHighlight_Page2;
    [SerializeField]
    private Selectable legalHighlight_ReadTerms;
    [SerializeField]
    private Selectable resetButtonHighlight;
    [SerializeField]
    private Selectable achievementsHighlight;
    [SerializeField]
    private Selectable settingsHighlightButton_FromReset;
    [SerializeField]
    private Selectable settingsControlsHighlight;
    [SerializeField]
    private Selectable settingsLegalHighlight;
    [SerializeField]
    private Selectable quitHighlight;
    [Header("Global Menu Prefabs")]
    [SerializeField]
    private TextMeshProUGUI playText;
    [SerializeField]
    private RectTransform allPanels;
    [SerializeField]
    private RectTransform backgroundPanel;
    [SerializeField]
    private RectTransform foregroundPanel;
    [SerializeField]
    private RectTransform levelSelectPanel;
    [SerializeField]
    private RectTransform settingsPanel;
    private AudioManager audioManager;
    private float panelDistance;
    public bool CanOpenLevels;
    [SerializeField]
    private Animator anim;
    /// <summary>
    /// When false, cancel input in the LevelSelected and SettingsReset states is ignored. The
    /// public CanInteract setter lets other components hold those states open.
    /// </summary>
    private bool canInteract = true;
    [Header("Level Select")]
    public Transform pageContainer;
    [SerializeField]
    private int buttonsPerPage = 4;
    /// <summary>
    /// Counts how long the horizontal axis has stayed past its threshold, in seconds.
    /// nextButtonTime is the Time.time before which no further step is taken. Both return to zero
    /// when the axis is released, so a fresh push steps at once.
    /// </summary>
    private float nextButtonHeldTimeRaw;
    private float nextButtonTime;
    [SerializeField]
    private Transform pageButtonContainer;
    /// <summary>
    /// Every level button of every world, in creation order. The unlock codes walk this list to
    /// refresh each button after changing saved progress.
    /// </summary>
    private List<LevelButton> levelButtons;
    [SerializeField]
    private GameObject LeftArrow;
    [SerializeField]
    private GameObject RightArrow;
    /// <summary>
    /// AddLevelButtons rebuilds this list and pageButtons in the same order, so index i of one
    /// matches index i of the other. NextPage and PreviousPage use a page's sibling index under
    /// pageContainer as its index here, so that container should hold only these pages.
    /// </summary>
    [SerializeField]
    private List<Page> pages;
    [SerializeField]
    private List<PageButton> pageButtons;
    /// <summary>
    /// The page shown in level select. SwitchToPage sets it, and level stepping and the
    /// LevelSelected transition read its selected button.
    /// </summary>
    public Page currentPage;
    [SerializeField]
    private GameObject pagePrefab;
    [SerializeField]
    private GameObject pageButtonPrefab;
    [EventRef]
    [SerializeField]
    private string pageTurnSoundEffect;
    [EventRef]
    [SerializeField]
    private string noPagesLeftSoundEffect;
    [Header("Stats")]
    [SerializeField]
    private GameObject StatsContainer;
    [SerializeField]
    private GameObject StatsButton;
    [SerializeField]
    private GameObject BestTimeContainer;
    [SerializeField]
    private GameObject BestUndoContainer;
    [SerializeField]
    private GameObject BestMoveContainer;
    [SerializeField]
    private TextMeshProUGUI BestTime;
    [SerializeField]
    private TextMeshProUGUI BestUndo;
    [SerializeField]
    private TextMeshProUGUI BestMoveCount;
    /// <summary>
    /// Copied from LevelManager in Start. ToggleStats does nothing while it is false, and Start
    /// hides the stats button in that case.
    /// </summary>
    private bool GameComplete;
    [Header("Settings Panel")]
    [SerializeField]
    private Slider MusicSlider;
    [SerializeField]
    private Slider SoundFXSlider;
    [SerializeField]
    private Slider VoicesSlider;
    [SerializeField]
    private Slider CameraShakeSlider;
    [SerializeField]
    private Slider CursorSlider;
    [SerializeField]
    private GameObject LeftArrowSettings;
    [SerializeField]
    private GameObject RightArrowSettings;
    /// <summary>
    /// Cached from Screen.resolutions in Start. A dropdown option index is an index into this
    /// array, and GameManager.Resolution stores that index.
    /// </summary>
    Resolution[] resolutions;
    [SerializeField]
    private TMP_Dropdown resolutionDropdown;
    [SerializeField]
    private TMP_Dropdown qualityDropdown;
    [SerializeField]
    private TMP_Dropdown languageDropdown;
    [SerializeField]
    private StringReplace qualityText;
    [SerializeField]
    private GameObject Settings_Reset;
    [SerializeField]
    private GameObject Settings_ResetConfirm;
    [SerializeField]
    private Toggle DialogueToggle;
    [SerializeField]
    private Toggle FullScreenToggle;
    [SerializeField]
    private Toggle InvertToggle;
    [SerializeField]
    private GameObject SettingsMainTab;
    [SerializeField]
    private GameObject SettingsGameTab;
    [SerializeField]
    private GameObject SettingsControlsTab;
    [SerializeField]
    private GameObject SettingsAudioTab;
    [SerializeField]
    private GameObject SettingsLegalTab;
    [SerializeField]
    private TextMeshProUGUI SettingsMainText;
    [SerializeField]
    private TextMeshProUGUI SettingsGameText;
    [SerializeField]
    private TextMeshProUGUI SettingsControlsText;
    [SerializeField]
    private TextMeshProUGUI SettingsAudioText;
    [SerializeField]
    private TextMeshProUGUI SettingsLegalText;
    [SerializeField]
    private Scrollbar LegalScrollBar;
    [SerializeField, Range(0f, 0.01f)]
    private float LegalScrollModifier = 0.002f;
    [SerializeField]
    private Scrollbar SettingsLegalScrollBar;
    [SerializeField]
    private StringReplace SettingsLegalTextScroll;
    [SerializeField]
    private StringReplace LegalTextScroll;
    [SerializeField]
    private StringReplace LegalPageHeader;
    /// <summary>
    /// Latch for the settings legal scroll. It opens when the vertical axis passes 0.3 and closes
    /// only when the axis reads exactly zero.
    /// </summary>
    bool canScrollLegal;
    private EventSystem m_EventSystem;
    private Rewired.Player rewiredPlayer;
    private GameManager gameManager;
    [Header("Secret Codes")]
    [SerializeField]
    private AmuletGlow[] amuletGlows;
    [EventRef]
    [SerializeField]
    private string amuletPressedSound;
    [EventRef]
    [SerializeField]
    private string unlockSound;
    [SerializeField]
    private string unlockAllLevels;
    [SerializeField]
    private string unlockAllCoins;
    [SerializeField]
    private string switchDemoLevel;
    [SerializeField]
    private float amuletTimeOutInterval = 0.5f;
    /// <summary>
    /// Time.time after which a partly entered code is discarded. AmuletPressed moves it forward by
    /// amuletTimeOutInterval on each press.
    /// </summary>
    float amuletTimeOut;
    /// <summary>
    /// Holds the amulet numbers pressed so far, appended in order by AmuletPressed. Update compares
    /// it with the three serialized code strings while the timeout has not passed.
    /// </summary>
    [SerializeField]
    private string currentUnlockCode;
    /// <summary>
    /// Checked by SwitchMenuState and PlayButtonPressed to route level select and play to the Legal
    /// state. Start sets it true in both game modes, and AcceptLegalTerms sets it when the agree
    /// toggle is on.
    /// </summary>
    private bool hasAgreed = true;
    /// <summary>
    /// Latched by PlayButtonPressed so that repeated presses during the fade start only one load.
    /// Nothing in this class clears it.
    /// </summary>
    private bool playPressed;
    [Header("Legal Panel")]
    public Toggle agreeToggle;
    public Animator agreeAnim;
    [SerializeField]
    private GameObject legalPage1;
    [SerializeField]
    private GameObject legalPage2;
    [SerializeField]
    private GameObject legalPage3;
    [Header("Seasonal Area")]
    [SerializeField]
    private GameObject newNotice;
    [SerializeField]
    private TextMeshProUGUI winterText;
    [Header("Achievements")]
    [SerializeField]
    private Image selectedAchievementImage;
    [SerializeField]
    private StringReplace selectedAchievementName;
    [SerializeField]
    private StringReplace selectedAchievementInfo;
    [SerializeField]
    private TextMeshProUGUI selectedAchievementNumber;
    #endregion

    /// <summary>
    /// Read-only view of the state. Changes go through SwitchMenuState so the Animator and the
    /// panels follow.
    /// </summary>
    public MenuStates MenuState
    {
        get
        {
            return menuState;
        }
    }

    public bool CanInteract
    {
        get
        {
            return canInteract;
        }
        set
        {
            canInteract = value;
        }
    }

    public bool HasAgreed
    {
        get
        {
            return hasAgreed;
        }
    }

    /// <summary>
    /// Agreement needs the toggle to be on. Otherwise the fail sound plays, the toggle's Animator
    /// gets a Bounce trigger, and the state stays the same.
    /// </summary>
    public void AcceptLegalTerms()
    {
        if (agreeToggle.isOn)
        {
            hasAgreed = true;
            SwitchMenuState((int)MenuStates.MainMenu);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("event:/SFX/InGame/Path Fail");
            agreeAnim.SetTrigger("Bounce");
        }
    }

    #region Gameloops
    /// <summary>
    /// The order of steps matters. The singletons are fetched first because every later step reads
    /// them, and each dropdown gets its options before its value is set, so the stored index points
    /// at an option that exists.
    /// </summary>
    protected void Start()
    {
        gameManager = GameManager.Instance;
        m_EventSystem = EventSystem.current;
        CanOpenLevels = true;

        audioManager = AudioManager.Instance;

        // Sliders and toggles take the stored settings. If their change events are wired to the
        // Update callbacks below, these assignments write the same values back, and the 0.1 second
        // guard in the test-sound methods keeps them silent at load.
        MusicSlider.value = audioManager.MusicVolume;
        SoundFXSlider.value = audioManager.SoundFXVolume;
        VoicesSlider.value = audioManager.VoicesVolume;

        CameraShakeSlider.value = gameManager.CameraShake;

        panelDistance = levelSelectPanel.anchoredPosition.x;

        CursorSlider.value = gameManager.CursorSpeed;
        DialogueToggle.isOn = gameManager.Dialogue;
        FullScreenToggle.isOn = gameManager.FullScreen;
        InvertToggle.isOn = gameManager.Invert;

        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();

        List<string> options = new List<string>();

        for (int i = 0; i < resolutions.Length; i++)
        {
            // Each option reads like 1920 x 1080 60Hz, in the same order as Screen.resolutions.
            string option = resolutions[i].width + " x " + resolutions[i].height + " " + resolutions[i].refreshRate + "Hz";
            options.Add(option);
        }

        resolutionDropdown.AddOptions(options);
        // Assigned after AddOptions so the saved index lands on the same position in this run's
        // list. RefreshShownValue then updates the caption text.
        resolutionDropdown.value = gameManager.Resolution;

        resolutionDropdown.RefreshShownValue();

        qualityDropdown.value = gameManager.Quality;

        languageDropdown.ClearOptions();
        List<string> languageOptions = new List<string>();
        // Language options show each language's native name, and the dropdown index equals the
        // LanguageManager language index.
        for (int i = 0; i < LanguageManager.Instance.Languages.Count; i++)
        {
            string option = LanguageManager.Instance.Languages[i].nativeName;
            languageOptions.Add(option);
        }
        languageDropdown.AddOptions(languageOptions);
        languageDropdown.value = LanguageManager.Instance.currentLanguage;
        languageDropdown.RefreshShownValue();

        // Builds the grid before the progress checks below. It also calls SwitchToPage, which sets
        // currentPage, before anything else reads it.
        AddLevelButtons();

        // Outside Exhibitor mode the menu reflects saved progress. It indexes WorldList at 0 for
        // the story and at 2 for the winter content, so at least three worlds must exist.
        if (GameManager.Instance.GameMode != GameManager.GameModes.Exhibitor)
        {
            if (LevelManager.Instance.WorldList[0].Complete)
                storyCompleteTag.SetActive(true);
            else
            {
                // A story that has been started but not finished relabels play as ContinueStory.
                // Setting the StringReplace key as well ties the label to that text for later
                // SwitchText calls.
                if (LevelManager.Instance.WorldList[0].LevelList[0].complete || LevelManager.Instance.WorldList[0].LevelList[0].CheckpointReached > 0)
                {
                    playText.text = LanguageManager.Instance.GetLocalizedValue("ContinueStory");
                    playText.GetComponent<StringReplace>().key = "ContinueStory";
                }
                // Until the story world is complete, the winter button is hidden and play and
                // levels are linked to each other, so controller navigation skips the hidden
                // button. Navigation is a struct, so it is copied, edited and assigned back.
                winterButton.gameObject.SetActive(false);
                Navigation tempNav = playButton.navigation;
                tempNav.selectOnDown = levelsButton;
                playButton.navigation = tempNav;

                tempNav = levelsButton.navigation;
                tempNav.selectOnUp = playButton;
                levelsButton.navigation = tempNav;
            }

            // Winter states: a complete world shows its tag, a started world hides the new notice
            // and relabels the button WinterContinue, and an untouched world shows the notice.
            if (LevelManager.Instance.WorldList[2].Complete)
                winterCompleteTag.SetActive(true);
            else if (LevelManager.Instance.WorldList[2].LevelList[0].complete)
            {
                newNotice.SetActive(false);
                winterText.text = LanguageManager.Instance.GetLocalizedValue("WinterContinue");
                winterText.GetComponent<StringReplace>().key = "WinterContinue";
            }
            else
                newNotice.SetActive(true);

            // Repeats the first-level check on its own, so the notice is also hidden when world 2
            // is complete and its first level is done.
            if (LevelManager.Instance.WorldList[2].LevelList[0].complete)
                newNotice.SetActive(false);

            hasAgreed = true;

            // Selection is delayed by 0.75 seconds. highlightUI does nothing while the cursor is
            // in use.
            highlightUI(0.75f, mainMenuHighlightButton);
        }
        else
        {
            // Exhibitor mode skips all progress checks, hides the winter entry and labels the play
            // button PlayDemo.
            hasAgreed = true;
            highlightUI(0.75f, mainMenuHighlightButton);
            winterHighlightButton.gameObject.SetActive(false);
            playText.text = LanguageManager.Instance.GetLocalizedValue("PlayDemo");
            playText.GetComponent<StringReplace>().key = "PlayDemo";
        }


        GameComplete = LevelManager.Instance.GameComplete;
        if (!GameComplete)
        {
            // Before completion, both the container and its button are hidden, so the stats view
            // cannot be reached. The saved ViewStats flag is read only after completion.
            StatsContainer.SetActive(false);
            StatsButton.SetActive(false);
        }
        else
        {
            // Load the ViewStats information in player prefs
            int ViewStats = PlayerPrefs.GetInt("ViewStats", 0);

            if (ViewStats == 1) // If the stats view was left open
            {
                // Enable the container
                StatsContainer.SetActive(true);
                StatsButton.SetActive(true);
            }
        }

        // Player 0 is the only Rewired player this menu reads. Update uses it from the first
        // frame, and Start always runs before that.
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// The quit request is ignored in Exhibitor mode. In other modes Application.Quit ends the
    /// player.
    /// </summary>
    public void QuitButtonPressed()
    {
        if (GameManager.Instance.GameMode != GameManager.GameModes.Exhibitor)
            Application.Quit();
    }

    /// <summary>
    /// Queues the delayed selection only when input is not coming from the cursor. Each call starts
    /// its own coroutine, so several calls close together each select in turn when their delays
    /// end.
    /// </summary>
    void highlightUI(float delay, Selectable selectable)
    {
        if (!InputHelper.Instance.UsingCursor)
            StartCoroutine(HighlightUICoroutine(delay, selectable));
    }

    /// <summary>
    /// Tests for null after the wait, and Unity's null test also catches a destroyed object. Select
    /// sets the EventSystem selection, and the direct OnSelect call with null event data applies
    /// the selected look at once.
    /// </summary>
    IEnumerator HighlightUICoroutine(float delay, Selectable selectable)
    {
        yield return new WaitForSeconds(delay);

        if (selectable != null)
        {
            selectable.Select();
            selectable.OnSelect(null);
        }
    }

    /// <summary>
    /// Instantiates a level button for each world, as well as associated pages and page buttons
    /// </summary>
    void AddLevelButtons()
    {
        pages = new List<Page>();
        pageButtons = new List<PageButton>();
        levelButtons = new List<LevelButton>();
        LevelButton button = null;
        Page page = null;
        PageButton pageButton = null;

        // Get total number of collectables currently found
        int numCollectablesFound = LevelManager.Instance.CollectablesFound;

        // worldNum and lvlNum count from 1 and name each button and scene. realLevelNum keeps
        // counting across worlds: if world 1 has 12 levels, world 2's first button reads 13.
        int worldNum = 1;
        int realLevelNum = 1;
        int totalPages = 0;
        LevelButton selected = null;

        // Instantiates each world and its levels
        foreach (LevelManager.World world in LevelManager.Instance.WorldList)
        {
            // remainderPos resets for each world, so every world starts on a fresh page even when
            // the previous world ended partway through a page.
            int lvlNum = 1;
            int remainderPos = 0;

            // Instantiates each level
            for (int i = 0; i < world.MaxLevel; i++)
            {
                // Start a new page if needed
                if (remainderPos == 0)
                {
                    // Instantiate a Page
                    GameObject newPage = Instantiate(pagePrefab, pageContainer, false);
                    page = newPage.GetComponent<Page>();
                    // Each page gets this manager and a header key made from the world number,
                    // such as World2. The header is rendered in the current language straight
                    // away.
                    page.menuManager = this;

                    // Set the header
                    page.Header.key = "World" + worldNum;
                    page.Header.SwitchText(LanguageManager.Instance.currentLanguage);

                    pages.Add(page);

                    // Every new page starts hidden. The SwitchToPage call at the end of this
                    // method shows exactly one page.
                    newPage.SetActive(false);

                    // Instantiate a page button
                    GameObject newPageButton = Instantiate(pageButtonPrefab, pageButtonContainer, false);
                    // Each page gets one page button pointing at it. Both are added in the same
                    // step, which keeps pages and pageButtons parallel.
                    pageButton = newPageButton.GetComponent<PageButton>();
                    pageButton.mainMenuManager = this;
                    pageButton.pageContainer = page;

                    pageButtons.Add(pageButton);
                    totalPages++;
                }

                // Set Level details
                LevelManager.Level level = world.LevelList[i];

                // Instantiate a level button
                GameObject clone = Instantiate(world.levelButton, page.buttonContainer, false);
                // The clone comes from the world's own levelButton prefab and sits inside the
                // current page's button container.
                button = clone.GetComponent<LevelButton>();

                // Outside Exhibitor mode, the button for the last world and level opened is
                // preselected.
                if (GameManager.Instance.GameMode != GameManager.GameModes.Exhibitor)
                {
                    if (worldNum == LevelManager.Instance.LastWorldOpened && lvlNum == LevelManager.Instance.LastLevelOpened)
                    {
                        selected = button;
                    }
                }
                else if (worldNum == 1 && lvlNum == 1)
                {
                    // Exhibitor mode always preselects world 1, level 1.
                    selected = button;
                }

                // Add button to link lists
                levelButtons.Add(button);

                // Add button to level container
                page.AddLevelButton(button);

                // Set Button details
                button.mainMenuManager = this;

                // The visible number is the running count across worlds, not the level number
                // within its world.
                button.LevelText.text = realLevelNum.ToString();

                // Named with the same Level<world>_<level> pattern that WaitAndLoadLevel uses for
                // scene names, for example Level2_3.
                clone.name = "Level" + worldNum.ToString() + "_" + lvlNum.ToString();

                // Add LevelButton script values
                button.myLevel = lvlNum;
                button.myWorld = worldNum;
                button.level = level;
                // The saved checkpoint and owning page travel with the button, so it can refer
                // back to its level data and page.
                button.checkpointReached = level.CheckpointReached;
                button.myPage = page;

                Button thisButton = button.GetComponent<Button>();

                // Coin-gated levels set only CoinsNeeded and skip every Locked assignment below.
                // With 7 of 10 coins found, the button shows 7/10.
                if (level.requiresCoins == true)
                {
                    // Show amount of collectables needed
                    if (numCollectablesFound < level.coinsRequired)
                    {
                        button.CoinsNeeded = true;
                        button.CoinsText.text = numCollectablesFound + "/" + level.coinsRequired;
                    }
                    else
                    {
                        button.CoinsNeeded = false;
                    }

                }
                else
                {
                    // Level is always unlocked
                    if (level.alwaysUnlocked == true)
                    {
                        // An alwaysUnlocked level opens regardless of where it sits in the world.
                        button.Locked = false;
                    }
                    // Level isn't the first in the world
                    else if (i > 0)
                    {
                        // A later level opens when the level just before it in the same world is
                        // complete.
                        if (world.LevelList[i - 1].complete == true)
                        {
                            button.Locked = false;
                        }
                        else if (GameManager.Instance.GameMode == GameManager.GameModes.Exhibitor && worldNum == 1 && i < GameManager.Instance.MaxExpoLevel)
                        {
                            // In Exhibitor mode, world 1 levels at an index below MaxExpoLevel
                            // open without progress. With MaxExpoLevel 3, the buttons at indices 1
                            // and 2 open; index 0 is handled by the branches for first levels.
                            button.Locked = false;
                        }
                        else
                        {
                            button.Locked = true;
                        }
                    }
                    else if (worldNum == 3 && lvlNum == 1)
                    {
                        // The first level of world 3 opens once world 1 is complete. Other first
                        // levels that are neither coin-gated nor alwaysUnlocked keep whatever
                        // Locked value the prefab holds.
                        if (LevelManager.Instance.WorldList[0].Complete)
                        {
                            button.Locked = false;
                        }
                        else
                        {
                            button.Locked = true;
                        }
                    }
                }
                // The collectable and checkpoint displays refresh after the level, lock and coin
                // fields above are set.
                button.UpdateCollectables();
                button.UpdateCheckpointButtons();
                lvlNum++;
                realLevelNum++;
                remainderPos++;
                // Four buttons fill a page. Wrapping to zero starts a new page on the next level,
                // so a world of 6 levels gets pages of 4 and 2.
                if (remainderPos == 4)
                {
                    remainderPos = 0;
                }
            }
            worldNum++;
        }

        // With no matching last-opened level, the last button created is selected. Its page is
        // shown once every page exists and the button is on it, with the button selected and no sound.
        if (!selected)
        {
            // if none of the buttons were selected
            selected = button;
        }
        SwitchToPage(pages.IndexOf(selected.myPage), false, selected, false);
    }
    #endregion

    #region Controls
    /// <summary>
    /// Nothing runs while the application is unfocused, so held axes and keys are not acted on in
    /// the background.
    /// </summary>
    protected void Update()
    {
        if (Application.isFocused)
        {
            #region Default Selectable
            // Runs when InputHelper reports UsingCursor differing from UsingCursorDelta. If
            // nothing active is selected, the first control of the current state is selected again
            // for controller or keyboard use. LevelSelected is left alone.
            if (InputHelper.Instance.UsingCursor != InputHelper.Instance.UsingCursorDelta)
            {
                if (menuState != MenuStates.LevelSelected)
                {
                    bool select = false;
                    if (EventSystem.current.currentSelectedGameObject == null)
                    {
                        select = true;
                    }
                    else if (!EventSystem.current.currentSelectedGameObject.activeInHierarchy)
                    {
                        select = true;
                    }

                    if (select)
                    {
                        // The selection is cleared first, so a cursor user ends up with nothing
                        // selected. Only the non-cursor branch picks a control.
                        EventSystem.current.SetSelectedGameObject(null);
                        if (!InputHelper.Instance.UsingCursor)
                        {
                            // Select First Button
                            switch (menuState)
                            {
                                case (MenuStates.MainMenu):
                                    highlightUI(0.15f, mainMenuHighlightButton);
                                    break;
                                case (MenuStates.SettingsMain):
                                    highlightUI(0f, languageDropdown);
                                    break;
                                case (MenuStates.SettingsGame):
                                    highlightUI(0f, DialogueToggle);
                                    break;
                                case (MenuStates.SettingsReset):
                                    highlightUI(0f, resetButtonHighlight);
                                    break;
                                case (MenuStates.SettingsControls):
                                    highlightUI(0f, settingsControlsHighlight);
                                    break;
                                case (MenuStates.SettingsAudio):
                                    highlightUI(0f, settingsAudioHighlight);
                                    break;
                                case (MenuStates.SettingsLegal):
                                    highlightUI(0f, settingsLegalHighlight);
                                    break;
                                case (MenuStates.Legal):
                                    highlightUI(0f, legalHighlight);
                                    break;
                                case (MenuStates.LegalDecline):
                                    highlightUI(0f, legalHighlight_Page2);
                                    break;
                                case (MenuStates.LegalPP):
                                    highlightUI(0f, legalHighlight_ReadTerms);
                                    break;
                                case (MenuStates.LegalToS):
                                    highlightUI(0f, legalHighlight_ReadTerms);
                                    break;
                                case (MenuStates.Achievements):
                                    highlightUI(0f, achievementsHighlight);
                                    break;
                                case (MenuStates.Quit):
                                    highlightUI(0f, quitHighlight);
                                    break;
                            }
                        }
                    }
                }
            }

            switch (menuState)
            {
                case (MenuStates.MainMenu):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        // Escape on the main menu opens the Quit confirmation state. It does not
                        // end the application.
                        SwitchMenuState(MenuStates.Quit);
                    }
                    // Check for amulet presses (cheat codes!)
                    if (rewiredPlayer.GetButtonDown("Amulet1"))
                    {
                        // Each amulet button forwards to its AmuletGlow in array order, so
                        // amuletGlows needs at least three entries.
                        amuletGlows[0].ButtonPressed();
                    }
                    if (rewiredPlayer.GetButtonDown("Amulet2"))
                    {
                        amuletGlows[1].ButtonPressed();
                    }
                    if (rewiredPlayer.GetButtonDown("Amulet3"))
                    {
                        amuletGlows[2].ButtonPressed();
                    }
                    // Check if too much time passed in between pressing
                    if (Time.time > amuletTimeOut) // Input has timed out
                    {
                        // A gap longer than amuletTimeOutInterval discards the partial code. With
                        // the default 0.5, each press must follow the previous one within half a
                        // second.
                        currentUnlockCode = "";
                    }
                    else if (currentUnlockCode == unlockAllLevels)
                    {
                        // AmuletCodeAccepted clears currentUnlockCode before its first yield, and
                        // that part runs inside StartCoroutine, so the same code cannot match
                        // again on the next frame.
                        StartCoroutine(AmuletCodeAccepted(1));
                        UnlockAllLevels();
                    }
                    else if (currentUnlockCode == unlockAllCoins)
                    {
                        StartCoroutine(AmuletCodeAccepted(1));
                        UnlockAllCollectables();
                    }
                    else if (currentUnlockCode == switchDemoLevel && GameManager.Instance.GameMode == GameManager.GameModes.Exhibitor)
                    {
                        // MaxExpoLevel is raised first, so the glow repeats once for each demo
                        // level now open. It flashes three times when the value becomes 3.
                        ChangeMaxExpoLevel();
                        StartCoroutine(AmuletCodeAccepted(GameManager.Instance.MaxExpoLevel));
                    }
                    break;
                case (MenuStates.LevelSelect):
                    // Show Stats
                    if (rewiredPlayer.GetButtonDown("ShowStats"))
                    {
                        // Stats can be toggled from both level-select states. ToggleStats ignores
                        // the input until the game is complete.
                        ToggleStats();
                    }
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.MainMenu);
                    }
                    // Controller Left
                    if (rewiredPlayer.GetButtonDown("UITabLeft"))
                    {
                        // Tab buttons jump whole pages, while the horizontal axis below steps one
                        // button at a time and crosses pages at the edges.
                        PreviousPage();
                    }
                    // Controller Right
                    if (rewiredPlayer.GetButtonDown("UITabRight"))
                    {
                        NextPage();
                    }

                    // Keyboard Next / Previous
                    float horizontalAxis = rewiredPlayer.GetAxisRaw("UIHorizontal");

                    // The axis must pass 0.3 in either direction to count as a push. Smaller
                    // values reset the repeat timers.
                    if (Mathf.Abs(horizontalAxis) > 0.3f)
                    {
                        nextButtonHeldTimeRaw += Time.deltaTime;

                        if (Time.time > nextButtonTime)
                        {
                            // The first step happens at once because nextButtonTime is zero after
                            // a release. Later steps wait 0.4 seconds until the axis has been held
                            // for half a second, then 0.25 seconds. Held from t=10, steps fall
                            // near 10.0, 10.4, 10.8, 11.05 and 11.3.
                            if (nextButtonHeldTimeRaw < 0.5f)
                                nextButtonTime = Time.time + 0.4f;
                            else
                                nextButtonTime = Time.time + 0.25f;

                            if (horizontalAxis > 0)
                            {
                                SelectNextLevelButton();
                            }
                            else
                            {
                                SelectPreviousLevelButton();
                            }
                        }
                    }
                    else
                    {
                        nextButtonHeldTimeRaw = 0f;
                        nextButtonTime = 0f;
                    }
                    break;
                case (MenuStates.LevelSelected):
                    // Show Stats
                    if (rewiredPlayer.GetButtonDown("ShowStats"))
                    {
                        ToggleStats();

                    }
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        // Cancel returns to the plain level-select state only while canInteract
                        // allows it.
                        if (canInteract)
                        {
                            SwitchMenuState(MenuStates.LevelSelect);
                        }
                    }

                    // Controller Left
                    if (rewiredPlayer.GetButtonDown("UITabLeft"))
                    {
                        PreviousPage();
                    }
                    // Controller Right
                    if (rewiredPlayer.GetButtonDown("UITabRight"))
                    {
                        NextPage();
                    }

                    // Keyboard Next / Previous
                    float selectedHorizontalAxis = rewiredPlayer.GetAxisRaw("UIHorizontal");

                    // Stepping here also requires the vertical axis below 0.5, so a mostly
                    // vertical push does not move off the chosen level.
                    if (Mathf.Abs(selectedHorizontalAxis) > 0.3f && Mathf.Abs(rewiredPlayer.GetAxisRaw("UIVertical")) < 0.5f)
                    {
                        nextButtonHeldTimeRaw += Time.deltaTime;

                        if (Time.time > nextButtonTime)
                        {
                            if (nextButtonHeldTimeRaw < 0.5f)
                                nextButtonTime = Time.time + 0.4f;
                            else
                                nextButtonTime = Time.time + 0.25f;

                            if (selectedHorizontalAxis > 0)
                            {
                                SelectNextLevelButton();
                                // The state is set directly, without SwitchMenuState, so no
                                // Animator parameters change and the Continue flag is not reset on
                                // this step.
                                menuState = MenuStates.LevelSelect;
                            }
                            else
                            {
                                SelectPreviousLevelButton();
                                menuState = MenuStates.LevelSelect;
                            }
                        }
                    }
                    else
                    {
                        nextButtonHeldTimeRaw = 0f;
                        nextButtonTime = 0f;
                    }
                    break;
                case (MenuStates.SettingsReset):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        if (canInteract)
                        {
                            SwitchMenuState(MenuStates.SettingsGame);
                        }
                    }
                    break;
                // Cancel leaves settings only while every dropdown has exactly four child
                // transforms, the count this code treats as closed. An open TMP_Dropdown adds its
                // list under itself, so an open list blocks leaving the menu.
                case (MenuStates.SettingsMain):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        // If none of the dropdowns are open
                        if (resolutionDropdown.transform.childCount == 4 && qualityDropdown.transform.childCount == 4 && languageDropdown.transform.childCount == 4)
                            SwitchMenuState(MenuStates.MainMenu);
                    }

                    // The settings tabs run Main, Game, Controls, Audio. Legal is reached through
                    // its own controls and tabs left back to Audio.
                    if (rewiredPlayer.GetButtonDown("UITabRight"))
                    {
                        SwitchMenuState(MenuStates.SettingsGame);
                    }
                    break;
                case (MenuStates.SettingsGame):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.MainMenu);
                    }

                    if (rewiredPlayer.GetButtonDown("UITabLeft"))
                    {
                        SwitchMenuState(MenuStates.SettingsMain);
                    }
                    if (rewiredPlayer.GetButtonDown("UITabRight"))
                    {
                        SwitchMenuState(MenuStates.SettingsControls);
                    }
                    break;
                case (MenuStates.SettingsControls):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.MainMenu);
                    }

                    if (rewiredPlayer.GetButtonDown("UITabLeft"))
                    {
                        SwitchMenuState(MenuStates.SettingsGame);
                    }
                    if (rewiredPlayer.GetButtonDown("UITabRight"))
                    {
                        SwitchMenuState(MenuStates.SettingsAudio);
                    }
                    break;
                case (MenuStates.SettingsAudio):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.MainMenu);
                    }

                    if (rewiredPlayer.GetButtonDown("UITabLeft"))
                    {
                        SwitchMenuState(MenuStates.SettingsControls);
                    }
                    // Tabbing right from Audio wraps to Main only when GameManager reports
                    // keyboard input.
                    if (rewiredPlayer.GetButtonDown("UITabRight") && gameManager.InputMethod == GameManager.InputMethods.Keyboard)
                    {
                        SwitchMenuState(MenuStates.SettingsMain);
                    }
                    break;
                case (MenuStates.SettingsLegal):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.MainMenu);
                    }

                    if (rewiredPlayer.GetButtonDown("UITabLeft"))
                    {
                        SwitchMenuState(MenuStates.SettingsAudio);
                    }

                    // Scroll Legal

                    float scrollAxis = rewiredPlayer.GetAxis("UIVertical");

                    // The latch opens only when the axis passes 0.3. After that it scrolls at any
                    // nonzero value until the axis reads exactly zero, so small drift does not
                    // start a scroll, but a slow release keeps scrolling.
                    if (Mathf.Abs(scrollAxis) > 0.3f && canScrollLegal == false)
                        canScrollLegal = true;

                    if (canScrollLegal == true)
                    {
                        float scroll = scrollAxis * LegalScrollModifier;
                        // MouseSpeedUp doubles the step and MouseSlowDown halves it, so holding
                        // both leaves it unchanged. At full deflection with speed-up held, the
                        // scrollbar moves 0.004 per frame at the default modifier.
                        if (rewiredPlayer.GetButton("MouseSpeedUp"))
                        {
                            scroll *= 2f;
                        }
                        if (rewiredPlayer.GetButton("MouseSlowDown"))
                        {
                            scroll *= 0.5f;
                        }
                        SettingsLegalScrollBar.value += scroll;
                        if (scrollAxis == 0)
                            canScrollLegal = false;
                    }

                    break;
                case (MenuStates.LegalDecline):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.Legal);
                    }
                    break;
                case (MenuStates.LegalToS):
                    // The ToS and privacy reading pages scroll by the raw axis value each frame,
                    // with no threshold, latch or speed buttons.
                    if (rewiredPlayer.GetAxis("UIVertical") != 0)
                    {
                        LegalScrollBar.value += rewiredPlayer.GetAxis("UIVertical") * LegalScrollModifier;
                    }
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.Legal);
                    }
                    break;
                case (MenuStates.LegalPP):
                    if (rewiredPlayer.GetAxis("UIVertical") != 0)
                    {
                        LegalScrollBar.value += rewiredPlayer.GetAxis("UIVertical") * LegalScrollModifier;
                    }
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.Legal);
                    }
                    break;
                case (MenuStates.Achievements):
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.MainMenu);
                    }
                    break;
                case (MenuStates.Quit):
                    // Close
                    if (rewiredPlayer.GetButtonDown("Quit") || rewiredPlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape))
                    {
                        SwitchMenuState(MenuStates.MainMenu);
                    }
                    break;
            }

            // While GameManager raises SwitchQuality, both dropdowns are copied from its stored
            // values every frame, in any state.
            if (gameManager.SwitchQuality)
            {
                resolutionDropdown.value = gameManager.Resolution;
                resolutionDropdown.RefreshShownValue();
                qualityDropdown.value = gameManager.Quality;
                qualityDropdown.RefreshShownValue();
            }
            #endregion
        }
    }

    /// <summary>
    /// Applies the agreement gate, keeps the old state for choosing what to highlight, clears the
    /// EventSystem selection, then sets the Animator parameters and panels for the new state.
    /// </summary>
    public void SwitchMenuState(int target)
    {
        // check we've agreed to the terms and conditions
        if (!hasAgreed)
        {
            // Without agreement, both level-select states are redirected to Legal. Every other
            // target passes through.
            if (target == (int)MenuStates.LevelSelect || target == (int)MenuStates.LevelSelected)
            {
                target = (int)MenuStates.Legal;
            }
        }

        MenuStates oldMenuState = menuState;
        menuState = (MenuStates)target;
        // Clearing the selection before the delayed highlight means no control from the panel
        // being left stays selected during the transition.
        m_EventSystem.SetSelectedGameObject(null);

        // The state to change to (the animator 'target')
        MenuStates t = menuState;
        // Switch the state
        switch (t)
        {
            case (MenuStates.MainMenu):
                // Each case resets Speed to 1 and sets the panel booleans so that at most one
                // panel flag is true.
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                // Returning to the main menu plays the Back sound and highlights the button that
                // opened the panel being left: after 1 second for levels and settings, 0.3 for
                // quit and 0.6 for achievements. Any other previous state gets no sound and the
                // default button after 0.15 seconds.
                if (oldMenuState == MenuStates.LevelSelect || oldMenuState == MenuStates.LevelSelected)
                {
                    AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Back");
                    highlightUI(1.0f, levelsButton);
                }
                else if (oldMenuState == MenuStates.SettingsMain || oldMenuState == MenuStates.SettingsReset || oldMenuState == MenuStates.SettingsAudio || oldMenuState == MenuStates.SettingsControls || oldMenuState == MenuStates.SettingsGame || oldMenuState == MenuStates.SettingsLegal)
                {
                    AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Back");
                    highlightUI(1.0f, settingsButton);
                }
                else if (oldMenuState == MenuStates.Quit)
                {
                    AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Back");
                    highlightUI(0.3f, quitButton);
                }
                else if (oldMenuState == MenuStates.Achievements)
                {
                    AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Back");
                    highlightUI(0.6f, achievementsButton);
                }
                else
                {
                    highlightUI(0.15f, mainMenuHighlightButton);
                }
                break;
            case (MenuStates.LevelSelect):
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", true);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                // Coming back from LevelSelected clears the chosen button's Continue flag and
                // selects it again on the current page.
                if (oldMenuState == MenuStates.LevelSelected)
                {
                    currentPage.selectedButton.anim.SetBool("Continue", false);
                    currentPage.SelectButton(currentPage.selectedButton);
                }
                break;
            case (MenuStates.LevelSelected):
                // The Animator gets the selected button's x position as a fraction of the page
                // width. A button at x 300 on a 1200-wide page gives a Distance of 0.25.
                RectTransform panelRect = currentPage.GetComponent<RectTransform>();
                float distance = (currentPage.selectedButton.GetComponent<RectTransform>().anchoredPosition.x / panelRect.rect.width);
                anim.SetFloat("Distance", distance);
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", true);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                break;
            case (MenuStates.SettingsMain):
                anim.SetFloat("Speed", 1);
                // Each settings tab apart from the reset confirmation shows the Reset button and
                // hides its confirmation. Each case shows one tab, underlines and bolds its
                // header, and sets the other headers to normal.
                Settings_Reset.SetActive(true);
                Settings_ResetConfirm.SetActive(false);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", true);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                SettingsMainTab.SetActive(true);
                SettingsGameTab.SetActive(false);
                SettingsControlsTab.SetActive(false);
                SettingsAudioTab.SetActive(false);
                SettingsLegalTab.SetActive(false);
                SettingsMainText.fontStyle = FontStyles.Underline | FontStyles.Bold;
                SettingsGameText.fontStyle = FontStyles.Normal;
                SettingsControlsText.fontStyle = FontStyles.Normal;
                SettingsAudioText.fontStyle = FontStyles.Normal;
                SettingsLegalText.fontStyle = FontStyles.Normal;
                // Select first settings thing
                if (oldMenuState == MenuStates.SettingsReset)
                {
                    // From the reset confirmation, the dedicated highlight is selected at once.
                    // Arriving from the main menu waits 1 second, and arriving from another tab
                    // waits 0.1 seconds.
                    highlightUI(0f, settingsHighlightButton_FromReset);
                }
                else if (oldMenuState == MenuStates.MainMenu)
                {
                    highlightUI(1.0f, languageDropdown);
                }
                else
                {
                    highlightUI(0.1f, languageDropdown);
                }

                // Main is the leftmost tab, so only the right arrow is shown.
                LeftArrowSettings.SetActive(false);
                RightArrowSettings.SetActive(true);
                break;
            case (MenuStates.SettingsReset):
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", true);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                // The reset confirmation shows the Game tab with the confirmation panel in place
                // of the Reset button. Cancel from here returns to SettingsGame.
                Settings_Reset.SetActive(false);
                Settings_ResetConfirm.SetActive(true);
                highlightUI(0f, resetButtonHighlight);
                SettingsMainTab.SetActive(false);
                SettingsGameTab.SetActive(true);
                SettingsControlsTab.SetActive(false);
                SettingsAudioTab.SetActive(false);
                SettingsLegalTab.SetActive(false);
                SettingsMainText.fontStyle = FontStyles.Normal;
                SettingsGameText.fontStyle = FontStyles.Underline | FontStyles.Bold;
                SettingsControlsText.fontStyle = FontStyles.Normal;
                SettingsAudioText.fontStyle = FontStyles.Normal;
                SettingsLegalText.fontStyle = FontStyles.Normal;
                LeftArrowSettings.SetActive(false);
                RightArrowSettings.SetActive(true);
                break;
            case (MenuStates.SettingsGame):
                anim.SetFloat("Speed", 1);
                Settings_Reset.SetActive(true);
                Settings_ResetConfirm.SetActive(false);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", true);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                highlightUI(0f, DialogueToggle);
                SettingsMainTab.SetActive(false);
                SettingsGameTab.SetActive(true);
                SettingsControlsTab.SetActive(false);
                SettingsAudioTab.SetActive(false);
                SettingsLegalTab.SetActive(false);
                SettingsMainText.fontStyle = FontStyles.Normal;
                SettingsGameText.fontStyle = FontStyles.Underline | FontStyles.Bold;
                SettingsControlsText.fontStyle = FontStyles.Normal;
                SettingsAudioText.fontStyle = FontStyles.Normal;
                SettingsLegalText.fontStyle = FontStyles.Normal;
                LeftArrowSettings.SetActive(true);
                RightArrowSettings.SetActive(true);
                break;
            case (MenuStates.SettingsControls):
                anim.SetFloat("Speed", 1);
                Settings_Reset.SetActive(true);
                Settings_ResetConfirm.SetActive(false);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", true);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                highlightUI(0f, settingsControlsHighlight);
                SettingsMainTab.SetActive(false);
                SettingsGameTab.SetActive(false);
                SettingsControlsTab.SetActive(true);
                SettingsAudioTab.SetActive(false);
                SettingsLegalTab.SetActive(false);
                SettingsMainText.fontStyle = FontStyles.Normal;
                SettingsGameText.fontStyle = FontStyles.Normal;
                SettingsControlsText.fontStyle = FontStyles.Underline | FontStyles.Bold;
                SettingsAudioText.fontStyle = FontStyles.Normal;
                SettingsLegalText.fontStyle = FontStyles.Normal;
                LeftArrowSettings.SetActive(true);
                RightArrowSettings.SetActive(true);
                break;
            case (MenuStates.SettingsAudio):
                anim.SetFloat("Speed", 1);
                Settings_Reset.SetActive(true);
                Settings_ResetConfirm.SetActive(false);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", true);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                highlightUI(0f, settingsAudioHighlight);
                SettingsMainTab.SetActive(false);
                SettingsGameTab.SetActive(false);
                SettingsControlsTab.SetActive(false);
                SettingsAudioTab.SetActive(true);
                SettingsLegalTab.SetActive(false);
                SettingsMainText.fontStyle = FontStyles.Normal;
                SettingsGameText.fontStyle = FontStyles.Normal;
                SettingsControlsText.fontStyle = FontStyles.Normal;
                SettingsAudioText.fontStyle = FontStyles.Underline | FontStyles.Bold;
                SettingsLegalText.fontStyle = FontStyles.Normal;
                LeftArrowSettings.SetActive(true);
                // Audio is the last tab in the arrow order, so only the left arrow is shown.
                RightArrowSettings.SetActive(false);
                break;
            case (MenuStates.SettingsLegal):
                anim.SetFloat("Speed", 1);
                Settings_Reset.SetActive(true);
                Settings_ResetConfirm.SetActive(false);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", true);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                highlightUI(0f, settingsLegalHighlight);
                SettingsMainTab.SetActive(false);
                SettingsGameTab.SetActive(false);
                SettingsControlsTab.SetActive(false);
                SettingsAudioTab.SetActive(false);
                SettingsLegalTab.SetActive(true);
                SettingsMainText.fontStyle = FontStyles.Normal;
                SettingsGameText.fontStyle = FontStyles.Normal;
                SettingsControlsText.fontStyle = FontStyles.Normal;
                SettingsAudioText.fontStyle = FontStyles.Normal;
                SettingsLegalText.fontStyle = FontStyles.Underline | FontStyles.Bold;
                // Entering the legal tab resets its scrollbar to 1 and closes the scroll latch, so
                // a stick still held from the tab change does not scroll it.
                SettingsLegalScrollBar.value = 1;
                LeftArrowSettings.SetActive(true);
                RightArrowSettings.SetActive(false);
                canScrollLegal = false;
                break;
            case (MenuStates.Legal):
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", true);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                // Within half a second of the scene loading, Legal plays the Legal Start animation
                // from its first frame. Later entries reset the three legal pages to page 1.
                if (Time.timeSinceLevelLoad < 0.5f)
                    anim.Play("Legal Start", 0, 0);
                else
                {
                    legalPage1.SetActive(true);
                    legalPage2.SetActive(false);
                    legalPage3.SetActive(false);
                }
                highlightUI(0f, legalHighlight);
                break;
            case (MenuStates.LegalDecline):
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", true);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                // The decline path shows the second legal page, and cancel from there returns to
                // Legal.
                legalPage1.SetActive(false);
                legalPage2.SetActive(true);
                legalPage3.SetActive(false);
                highlightUI(0f, legalHighlight_Page2);
                break;
            case (MenuStates.LegalToS):
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", true);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                legalPage1.SetActive(false);
                legalPage2.SetActive(false);
                legalPage3.SetActive(true);
                // Both reading states share page 3. Index 0 loads the terms text and header, and
                // the privacy state uses index 1.
                ReadLegalPage(0);
                highlightUI(0f, legalHighlight_ReadTerms);
                break;
            case (MenuStates.LegalPP):
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", true);
                anim.SetBool("Achievements", false);
                anim.SetBool("Quit", false);
                legalPage1.SetActive(false);
                legalPage2.SetActive(false);
                legalPage3.SetActive(true);
                ReadLegalPage(1);
                highlightUI(0f, legalHighlight_ReadTerms);
                break;
            case (MenuStates.Achievements):
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", false);
                anim.SetBool("Achievements", true);
                anim.SetBool("Quit", false);
                highlightUI(0.6f, achievementsHighlight);
                break;
            // Quit sets no Achievements flag. Its confirmation highlight follows after 0.3
            // seconds.
            case (MenuStates.Quit):
                anim.SetFloat("Speed", 1);
                anim.SetBool("Levels", false);
                anim.SetBool("Settings", false);
                anim.SetBool("Legal", false);
                anim.SetBool("Quit", true);
                highlightUI(0.3f, quitHighlight);
                break;
        }
    }

    /// <summary>
    /// world is 1-based. Without agreement the call only opens Legal, and after the first accepted
    /// press further calls do nothing.
    /// </summary>
    public void PlayButtonPressed(int world)
    {
        if (hasAgreed)
        {
            if (playPressed == false) // Makes sure one press activates
            {
                playPressed = true;
                // Exhibitor mode always starts the given world at level 1, checkpoint 0, without
                // checking progress.
                if (GameManager.Instance.GameMode == GameManager.GameModes.Exhibitor)
                {
                    GameManager.Instance.CurrentCheckpoint = 0;
                    GameManager.Instance.loadedWorld = world;
                    GameManager.Instance.loadedLevel = 1;
                    StartCoroutine(WaitAndLoadLevel(world, 1));
                    return;
                }
                else
                {
                    // Change world
                    int world2Load = world;
                    // From world 1, a finished story moves play on to world 2 when world 2 is not
                    // complete and enough coins are found for its first level. With 10 coins found
                    // and 8 required, world 2 loads.
                    if (LevelManager.Instance.WorldList[world - 1].Complete && world == 1 && !LevelManager.Instance.WorldList[1].Complete && LevelManager.Instance.CollectablesFound >= LevelManager.Instance.WorldList[1].LevelList[0].coinsRequired)
                        world2Load = 2;

                    // The defaults of level 1 and checkpoint 0 are used when every level in the
                    // world is complete. Otherwise the first incomplete level and its saved
                    // checkpoint are used. With levels 1 and 2 complete and level 3 at checkpoint
                    // 2, level 3 loads from checkpoint 2.
                    int level2Load = 1;
                    int levelCheckpoint = 0;
                    // Check if they've been through this world before
                    for (int i = 0; i < LevelManager.Instance.WorldList[world2Load - 1].LevelList.Count; i++)
                    {
                        LevelManager.Level checkLvl = LevelManager.Instance.WorldList[world2Load - 1].LevelList[i];
                        if (checkLvl.complete == false)
                        {
                            level2Load = i + 1;
                            levelCheckpoint = checkLvl.CheckpointReached;
                            break;
                        }
                    }
                    // GameManager's checkpoint, world and level are set before the coroutine
                    // starts the load.
                    GameManager.Instance.CurrentCheckpoint = levelCheckpoint;
                    GameManager.Instance.loadedWorld = world2Load;
                    GameManager.Instance.loadedLevel = level2Load;
                    StartCoroutine(WaitAndLoadLevel(world2Load, level2Load));
                    return;
                }
            }
        }
        else
        {
            SwitchMenuState((int)MenuStates.Legal);
        }
    }

    /// <summary>
    /// The fade trigger, the Continue flag and the selection sound start together. The scene load
    /// waits 0.6 seconds behind them.
    /// </summary>
    public IEnumerator WaitAndLoadLevel(int world, int level)
    {
        // animation
        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOutQuick");
        anim.SetBool("Continue", true);
        AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Level Selected");
        yield return new WaitForSeconds(0.600f);

        // A fresh start of world 1, level 1 loads the Intro scene instead, but only before world 1
        // is complete and outside Exhibitor mode.
        if (world == 1 && level == 1 && GameManager.Instance.CurrentCheckpoint == 0 && LevelManager.Instance.WorldList[0].Complete == false && GameManager.Instance.GameMode != GameManager.GameModes.Exhibitor)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");
            yield break;
        }
        // Scene names follow Level<world>_<level>, so world 2, level 3 loads Level2_3.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Level" + world + "_" + level);
    }

    /// <summary>
    /// Forwards to the int overload, so the agreement gate and all transition logic live in one
    /// method.
    /// </summary>
    public void SwitchMenuState(MenuStates target)
    {
        SwitchMenuState((int)target);
    }

    public void UpdateSoundFXVolume()
    {
        audioManager.SoundFXVolume = SoundFXSlider.value;
        // The test sound plays only for non-cursor input, where the slider moves in steps. Mouse
        // dragging changes the volume silently.
        if (InputHelper.Instance.UsingCursor == false)
        {
            PlayTestSound();
        }
    }

    public void PlayTestSound()
    {
        // Sounds are held off for the first 0.1 seconds after load, which covers the slider values
        // set in Start.
        if (Time.timeSinceLevelLoad > 0.1f)
        {
            audioManager.PlaySoundEffect("event:/SFX/UI/Undo");
        }
    }

    public void UpdateMusicVolume()
    {
        audioManager.MusicVolume = MusicSlider.value;
    }
    public void UpdateVoiceVolume()
    {
        audioManager.VoicesVolume = VoicesSlider.value;
        // Follows the same rule as the sound effects slider, with a voice test sound instead.
        if (InputHelper.Instance.UsingCursor == false)
        {
            PlayVoiceTestSound();
        }
    }

    public void PlayVoiceTestSound()
    {
        if (Time.timeSinceLevelLoad > 0.1f)
        {
            audioManager.PlaySoundEffect("event:/SFX/Voices/Test");
        }
    }

    public void LinkPressed(string link)
    {
        // Hands the given string to Application.OpenURL as is.
        Application.OpenURL(link);
    }
    #endregion

    #region Cheat Codes
    /// <summary>
    /// Clears the code before the first wait, then flashes every amulet and plays the unlock sound
    /// once per repeat, 0.5 seconds apart. A count of 3 takes 1.5 seconds.
    /// </summary>
    IEnumerator AmuletCodeAccepted(int repeatHighlight)
    {
        currentUnlockCode = "";
        for (int i = 0; i < repeatHighlight; i++)
        {
            yield return new WaitForSeconds(0.5f);
            AudioManager.Instance.PlaySoundEffect(unlockSound);

            foreach (AmuletGlow a in amuletGlows)
            {
                a.Unlock();
            }
        }
    }
    public void AmuletPressed(int player)
    {
        // Pitch rises 0.1 per step of the argument. The number's decimal digits are appended to
        // the code, so pressing 1 then 3 makes the code 13.
        AudioManager.Instance.PlaySoundEffect(amuletPressedSound, "Pitch", player * 0.1f);
        amuletTimeOut = Time.time + amuletTimeOutInterval;

        currentUnlockCode += player;
    }

    /// <summary>
    /// Only levels without a coin requirement are marked complete. Every built button is then
    /// unlocked and its checkpoint buttons refreshed, and the progress is saved.
    /// </summary>
    private void UnlockAllLevels()
    {
        foreach (LevelManager.World world in LevelManager.Instance.WorldList)
        {
            foreach (LevelManager.Level lvl in world.LevelList)
            {
                if (lvl.requiresCoins == false) // They don't unlock this way
                    lvl.complete = true;
            }
        }
        foreach (LevelButton lb in levelButtons)
        {
            lb.Locked = false;
            lb.UpdateCheckpointButtons();
        }
        LevelManager.Instance.SaveData();
    }
    /// <summary>
    /// Sets every collectable flag of every level, clears the coin requirement shown on all
    /// buttons, refreshes their collectable display and saves.
    /// </summary>
    private void UnlockAllCollectables()
    {
        foreach (LevelManager.World world in LevelManager.Instance.WorldList)
        {
            foreach (LevelManager.Level lvl in world.LevelList)
            {
                for (int i = 0; i < lvl.collectablesFound.Length; i++)
                {
                    lvl.collectablesFound[i] = true;
                }
            }
        }
        foreach (LevelButton lb in levelButtons)
        {
            lb.CoinsNeeded = false;
            lb.UpdateCollectables();
        }
        LevelManager.Instance.SaveData();
    }

    void ChangeMaxExpoLevel()
    {
        // Each accepted demo code opens one more world 1 level in Exhibitor mode.
        gameManager.MaxExpoLevel++;
    }
    #endregion

    #region Settings
    /// <summary>
    /// The toggle callbacks below each copy one widget's current state into the matching
    /// GameManager property.
    /// </summary>
    public void AllowDialogue()
    {
        gameManager.Dialogue = DialogueToggle.isOn;
    }

    public void ToggleFullScreen()
    {
        gameManager.FullScreen = FullScreenToggle.isOn;
    }

    public void ToggleInvert()
    {
        gameManager.Invert = InvertToggle.isOn;
    }

    public void SetResolution(int resolutionIndex)
    {
        // Values are stored only while a settings tab showing these dropdowns is active, so value
        // changes made in other states, such as Update's SwitchQuality sync, are not written back.
        if (menuState == MenuStates.SettingsMain || menuState == MenuStates.SettingsGame)
            gameManager.Resolution = resolutionIndex;
    }

    public void SetQuality(int qualityIndex)
    {
        if (menuState == MenuStates.SettingsMain || menuState == MenuStates.SettingsGame)
            gameManager.Quality = qualityIndex;
        // The quality caption is rendered again in every state, even when the value is not stored.
        qualityText.SwitchText(LanguageManager.Instance.currentLanguage);
    }

    public void SwitchLanguage(int language)
    {
        // The dropdown index is passed through unchanged as the LanguageManager language index.
        LanguageManager.Instance.SwitchLanguage(language);
    }

    public void UpdateCursorSpeed()
    {
        // Copies the slider value into GameManager.CursorSpeed.
        gameManager.CursorSpeed = CursorSlider.value;
    }

    public void SwitchLegalSettingsPage(int page)
    {
        // Page 0 selects the terms text key and page 1 the privacy key. Any other value keeps the
        // current key, but the text is still rendered again and the scrollbar reset to 1.
        if (page == 0)
        {
            SettingsLegalTextScroll.key = "ToSFull";
        }
        else if (page == 1)
        {
            SettingsLegalTextScroll.key = "PPFull";
        }
        SettingsLegalTextScroll.SwitchText(LanguageManager.Instance.currentLanguage);
        SettingsLegalScrollBar.value = 1;
    }

    public void ReadLegalPage(int page)
    {
        // Like the settings version, it also sets the header key and renders both texts in the
        // current language before resetting the scrollbar.
        if (page == 0)
        {
            LegalTextScroll.key = "ToSFull";
            LegalPageHeader.key = "ToS";
        }
        else if (page == 1)
        {
            LegalTextScroll.key = "PPFull";
            LegalPageHeader.key = "PP";
        }
        LegalPageHeader.SwitchText(LanguageManager.Instance.currentLanguage);
        LegalTextScroll.SwitchText(LanguageManager.Instance.currentLanguage);
        LegalScrollBar.value = 1;
    }
    #endregion

    #region Level Select
    public void SelectNextLevelButton()
    {
        // The button's sibling index is used as its position in LevelButtons, so both orders must
        // match. Stepping past the last button hands over to NextPage.
        int next = currentPage.selectedButton.transform.GetSiblingIndex() + 1;
        if (next >= currentPage.LevelButtons.Count)
        {
            NextPage();
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(pageTurnSoundEffect);
            currentPage.SelectButton(currentPage.LevelButtons[next]);
        }
    }

    public void SelectPreviousLevelButton()
    {
        // Stepping before the first button hands over to PreviousPage, which selects the last
        // button of that page.
        int prev = currentPage.selectedButton.transform.GetSiblingIndex() - 1;
        if (prev < 0)
        {
            PreviousPage();
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(pageTurnSoundEffect);
            currentPage.SelectButton(currentPage.LevelButtons[prev]);
        }
    }

    /// <summary>
    /// Move to next page
    /// </summary>
    public void NextPage()
    {
        // Get index for next page via siblings
        if (menuState == MenuStates.LevelSelect || menuState == MenuStates.LevelSelected)
        {
            // Past the last page only the no-pages sound plays. Otherwise the next page opens with
            // its first button selected.
            int page2Load = currentPage.transform.GetSiblingIndex() + 1;
            if (page2Load >= pages.Count)
            {
                AudioManager.Instance.PlaySoundEffect(noPagesLeftSoundEffect);
            }
            else
            {
                SwitchToPage(page2Load, true, null, true);
            }
        }
        else if (menuState == MenuStates.SettingsMain)
        {
            // Outside level select, the same input steps through the settings tabs to the right
            // and stops at Audio.
            SwitchMenuState(MenuStates.SettingsGame);
        }
        else if (menuState == MenuStates.SettingsGame)
        {
            SwitchMenuState(MenuStates.SettingsControls);
        }
        else if (menuState == MenuStates.SettingsControls)
        {
            SwitchMenuState(MenuStates.SettingsAudio);
        }
    }

    /// <summary>
    /// Move to previous page
    /// </summary>
    public void PreviousPage()
    {
        // Get index for previous page via siblings
        if (menuState == MenuStates.LevelSelect || menuState == MenuStates.LevelSelected)
        {
            // Before the first page only the no-pages sound plays. Otherwise the previous page
            // opens with its last button selected.
            int page2Load = currentPage.transform.GetSiblingIndex() - 1;
            if (page2Load < 0)
            {
                AudioManager.Instance.PlaySoundEffect(noPagesLeftSoundEffect);
            }
            else
            {
                SwitchToPage(page2Load, false, null, true);
            }
        }
        else if (menuState == MenuStates.SettingsGame)
        {
            // Stepping left through settings stops at Main.
            SwitchMenuState(MenuStates.SettingsMain);
        }

        else if (menuState == MenuStates.SettingsControls)
        {
            SwitchMenuState(MenuStates.SettingsGame);
        }
        else if (menuState == MenuStates.SettingsAudio)
        {
            SwitchMenuState(MenuStates.SettingsControls);
        }
    }

    /// <summary>
    /// Switch to another page
    /// </summary>
    /// <param name="pageNumber">Index of page to switch to</param>
    /// <param name="forward">True if page transition is going forward, false if going back</param>
    /// <param name="buttonOverride">Button that is to start selected on new page (pass null for default)</param>
    /// <param name="playSoundEffect">Whether or not the page-turn noise should be played</param>
    public void SwitchToPage(int pageNumber, bool forward, LevelButton buttonOverride, bool playSoundEffect)
    {
        // pageNumber must be a valid index into pages. pageButtons is read with the same loop
        // index, so it must be at least as long as pages.
        if (playSoundEffect)
        {
            AudioManager.Instance.PlaySoundEffect(pageTurnSoundEffect);
        }

        currentPage = pages[pageNumber];

        int totalPageCount = pages.Count;

        // Disable all pages besides the one we are moving to
        for (int i = 0; i < totalPageCount; i++)
        {
            if (i == pageNumber)
            {
                pages[i].gameObject.SetActive(true);
                // Select a level button
                if (buttonOverride)
                {
                    pages[i].SelectButton(buttonOverride);
                }
                else if (forward)
                {
                    // With no override, a forward move selects the page's first button and a
                    // backward move its last. The page must have at least one button.
                    pages[i].SelectButton(pages[i].LevelButtons[0]);
                }
                else
                {
                    pages[i].SelectButton(pages[i].LevelButtons[pages[i].LevelButtons.Count - 1]);
                }
            }
            else
            {
                pages[i].gameObject.SetActive(false);
            }
            // Every page button refreshes on each switch, after currentPage has been set to the
            // new page.
            pageButtons[i].UpdateSprite();
        }

        // Show/Hide page buttons
        if (pageNumber == 0) // First page
        {
            // With a single page, index 0 takes this branch and shows only the right arrow.
            LeftArrow.SetActive(false);
            RightArrow.SetActive(true);
        }
        else if (pageNumber == totalPageCount - 1) // Last Page
        {
            LeftArrow.SetActive(true);
            RightArrow.SetActive(false);
        }
        else // Middle pages
        {
            LeftArrow.SetActive(true);
            RightArrow.SetActive(true);
        }
    }
    #endregion

    #region End Game Screen
    public void UpdateCameraShake(float camShake)
    {
        // Stores the camera shake value passed in by the caller in GameManager.
        gameManager.CameraShake = camShake;
    }
    #endregion

    #region Achievements
    public void AchievementButtonPressed(int ID)
    {
        int lang = LanguageManager.Instance.currentLanguage;
        // IDs count from 0 and the shown number from 1, so ID 4 is shown as 5.
        selectedAchievementNumber.text = (1 + ID).ToString();
        if (AchievementManager.Instance.Achievements[ID].Unlocked)
        {
            selectedAchievementImage.sprite = AchievementManager.Instance.Achievements[ID].Sprite;
            selectedAchievementImage.color = new Color(1f, 1f, 1f, 1f);
            // Keys pad the ID to two digits: ID 7 gives achievement_07_name and ID 12 gives
            // achievement_12_name.
            selectedAchievementName.key = "achievement_" + ((ID < 10) ? "0" : "") + ID + "_name";
            selectedAchievementName.SwitchText(lang);
            selectedAchievementInfo.key = "achievement_" + ((ID < 10) ? "0" : "") + ID + "_info";
            selectedAchievementInfo.SwitchText(lang);
        }
        else
        {
            selectedAchievementImage.sprite = AchievementManager.Instance.LockedSprite;
            // A locked achievement shows the shared locked sprite at half alpha. Its name is shown
            // in every case.
            selectedAchievementImage.color = new Color(1f, 1f, 1f, 0.5f);
            selectedAchievementName.key = "achievement_" + ((ID < 10) ? "0" : "") + ID + "_name";
            selectedAchievementName.SwitchText(lang);
            // A hidden, locked achievement shows the LockedAchievement text instead of its
            // description.
            if (AchievementManager.Instance.Achievements[ID].Hidden)
                selectedAchievementInfo.key = "LockedAchievement";
            else
                selectedAchievementInfo.key = "achievement_" + ((ID < 10) ? "0" : "") + ID + "_info";
            selectedAchievementInfo.SwitchText(lang);
        }
    }
    #endregion

    #region Stats
    public void ToggleStats()
    {
        // The open or closed state is saved to PlayerPrefs as ViewStats, and Start reads it back
        // on the next load.
        if (GameComplete)
        {
            // Check if the Stats view is active
            if (StatsContainer.activeSelf)
            {
                // if it is then disable it
                PlayerPrefs.SetInt("ViewStats", 0);
                StatsContainer.SetActive(false);
            }
            else
            {
                // else enable it
                PlayerPrefs.SetInt("ViewStats", 1);
                StatsContainer.SetActive(true);
            }
        }
    }
    public void UpdateLevelStats(LevelManager.Level level)
    {
        string noStat = "";
        #region Best Time
        // Collect all the best times and add them all together
        float totalBestTime = 0;
        // Only checkpoint times above zero are summed. Times of 30, 0 and 45.5 give 75.5 seconds,
        // shown as 01:15.
        for (int i = 0; i < level.bestTime.Length; i++)
        {
            // Check if this checkpoint has been completed
            if (level.bestTime[i] > 0)
            {
                totalBestTime += level.bestTime[i];
            }
        }

        // Check if the total is greater than 0
        if (totalBestTime > 0)
        {
            // Update the time display
            BestTimeContainer.SetActive(true);
            System.TimeSpan span = System.TimeSpan.FromSeconds(totalBestTime);
            // Only the Minutes and Seconds parts of the TimeSpan are formatted, so a total of 3700
            // seconds is shown as 01:40.
            BestTime.text = string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
        }
        else
        {
            // hide the time display
            BestTimeContainer.SetActive(false);
            BestTime.text = noStat;
        }
        #endregion

        #region Best Moves

        // Collect all the best move counts and add them all together
        int totalBestMoves = 0;
        // Move counts above zero are summed, and the row shows only when the total is positive.
        for (int i = 0; i < level.bestMoveCount.Length; i++)
        {
            // Check if this checkpoint has been completed
            if (level.bestMoveCount[i] > 0)
            {
                totalBestMoves += level.bestMoveCount[i];
            }
        }

        // Check if the total is greater than 0
        if (totalBestMoves > 0)
        {
            // Update the Move display
            BestMoveContainer.SetActive(true);
            BestMoveCount.text = totalBestMoves.ToString();
        }
        else
        {
            // hide the Move display
            BestMoveContainer.SetActive(false);
            BestMoveCount.text = noStat;
        }
        #endregion

        #region Best Undos


        // Collect all the undo counts and add them all together
        int totalUndos = 0;
        // Undo entries of zero or more are summed, so -1 marks a checkpoint with no record while 0
        // counts. The row's visibility follows the move total, so a level with recorded moves and
        // no undos shows 0.
        for (int i = 0; i < level.undoCount.Length; i++)
        {
            // Check if this checkpoint has been completed
            if (level.undoCount[i] >= 0)
            {
                totalUndos += level.undoCount[i];
            }
        }

        // Check if any moves were recorded
        if (totalBestMoves > 0)
        {
            // Update the Undo display
            BestUndoContainer.SetActive(true);
            BestUndo.text = totalUndos.ToString();
        }
        else
        {
            // hide the Undo display
            BestUndoContainer.SetActive(false);
            BestUndo.text = noStat;
        }

        #endregion
    }

    /// <summary>
    /// checkpointIndex is a zero-based checkpoint index into the stat arrays. An index beyond an
    /// array's length hides that stat rather than throwing.
    /// </summary>
    public void UpdateCheckpointStats(LevelManager.Level level, int checkpointIndex)
    {
        string noStat = "";
        // Zero or negative times and move counts hide their rows. Undos hide only below zero, so a
        // checkpoint finished without undoing shows 0.
        if (level.complete)
        {
            #region BestTime
            // Check if the array is too small
            if (level.bestTime.Length <= checkpointIndex)
            {
                BestTimeContainer.SetActive(false);
                BestTime.text = noStat;
            }
            else
            {
                // Check if the time is Empty
                if (level.bestTime[checkpointIndex] <= 0)
                {
                    BestTimeContainer.SetActive(false);
                    BestTime.text = noStat;
                }
                else
                {
                    BestTimeContainer.SetActive(true);
                    System.TimeSpan span = System.TimeSpan.FromSeconds(level.bestTime[checkpointIndex]);
                    // Formatted the same way as the level total: minutes and seconds only, two
                    // digits each.
                    BestTime.text = string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
                }
            }
            #endregion

            #region BestMoves
            // Check if the array is too small
            if (level.bestMoveCount.Length <= checkpointIndex)
            {
                BestMoveContainer.SetActive(false);
                BestMoveCount.text = noStat;
            }
            else
            {
                // Check if the moves are 0 or less
                if (level.bestMoveCount[checkpointIndex] <= 0)
                {
                    BestMoveContainer.SetActive(false);
                    BestMoveCount.text = noStat;
                }
                else
                {
                    BestMoveContainer.SetActive(true);
                    BestMoveCount.text = level.bestMoveCount[checkpointIndex].ToString();
                }
            }
            #endregion

            #region BestUndos

            // Check if the array is too small
            if (level.undoCount.Length <= checkpointIndex)
            {
                BestUndoContainer.SetActive(false);
                BestUndo.text = noStat;
            }
            else
            {
                // Check if the undos is -1 or less
                if (level.undoCount[checkpointIndex] < 0)
                {
                    BestUndoContainer.SetActive(false);
                    BestUndo.text = noStat;
                }
                else
                {
                    BestUndoContainer.SetActive(true);
                    BestUndo.text = level.undoCount[checkpointIndex].ToString();
                }
            }
            #endregion
        }
        else
        {
            // For an incomplete level only the texts are cleared. The containers keep whatever
            // visibility they had.
            BestTime.text = noStat;
            BestMoveCount.text = noStat;
            BestUndo.text = noStat;
        }
    }
    #endregion

}	// Class
