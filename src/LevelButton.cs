using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using FMODUnity;

/**
 * This script manages the What the player can see on the selection menu for each level.\n\n
 * 
 * It shows the collectables found, the checkpoints reached, and all other relevant information.
 */
public class LevelButton : MonoBehaviour, ISelectHandler
{
    #region Instance
    private GameManager gameManager;
    #endregion

    #region Required Assets
    // The main menu manager
    public MainMenuManager mainMenuManager;

    // Text of this levels name
    public TextMeshProUGUI LevelText;
    // Image of this levels image
    public Image LevelImage;
    // The image to swap too if the collectable is found
    public Sprite collectableFound;
    // The image to swap too if the collectable is not found
    public Sprite collectableNotFound;
    // The image to swap too if the final checkpoint is reached
    public Sprite doorButton;
    #endregion

    #region Required Counts
    public LevelManager.Level level;
    // World which the level is stored in.
    public int myWorld;
    // Level within the world.
    public int myLevel;
    // Checkpoint to load into
    public int checkpointReached;
    #endregion

    #region Required Assets
    // Stores what page it's on
    public Page myPage;
    #endregion

    // Array of the collectable images found
    [SerializeField]
    private Image[] collectables;
    // Array of all checkpoint button images
    [SerializeField]
    private Button[] checkpointButtons;

    // Stores if my level is clicked.
    public bool clicked;
    // Stores weather or not this level is locked
    private bool locked;
    // Stores the weather or not this level needs coins
    private bool coinsNeeded;
    // Text showing coins needed
    public TextMeshProUGUI CoinsText;


    // Animator that isn't set at the start
    public Animator anim;
    // Button rect that isn't set at the start
    public Button button;

    public bool Locked
    {
        get
        {
            return locked;
        }
        set
        {
            locked = value;

            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }

            // Uses the non-short-circuit &, so both sides are always evaluated; the level sprite
            // is shown only once the level is neither locked nor needing coins, and it is never
            // swapped back.
            if (!coinsNeeded && level.LevelSprite != null & !locked)
            {
                LevelImage.sprite = level.LevelSprite;
            }

            anim.SetBool("Locked", value);
        }
    }

    public bool CoinsNeeded
    {
        get
        {
            return coinsNeeded;
        }
        set
        {
            coinsNeeded = value;

            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }

            if (!coinsNeeded && level.LevelSprite != null & !locked)
            {
                LevelImage.sprite = level.LevelSprite;
            }

            anim.SetBool("NeedCoins", value);
        }
    }

    /// <summary>
    /// FMOD event path played when a locked or coin-gated level is pressed.
    /// </summary>
    [EventRef]
    [SerializeField]
    string lockedSound;

    /**
     * Set up the objects variables
     */
    void OnEnable()
    {
        // Set up variables if they aren't already set
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
        if (gameManager == null)
        {
            gameManager = GameManager.Instance;
        }

        // Set to the default position
        anim.SetBool("Locked", locked);
        anim.SetBool("NeedCoins", coinsNeeded);
        anim.SetBool("Continue", false);
    }

    /**
     * This function updates the visuals of the collectables shown on this level, to match what has been found
     */
    public void UpdateCollectables()
    {
        int imageCount = collectables.Length;
        // With 3 collectables and 5 images, images 0 and 2 shrink to 0.8, images 3 and 4 hide, and
        // any found one grows to 1.3.
        int collectableCount = level.collectablesFound.Length;

        // Check the image arrays
        for (int i = 0; i < imageCount; i++)
        {
            // Set the edge collectables to a smaller scale if there is multiple to show
            if (i == 0 || i == collectableCount - 1)
            {
                // A single collectable is never shrunk, since it is both the first and last edge.
                if (collectableCount > 1)
                {
                    collectables[i].rectTransform.localScale = new Vector3(.8f, .8f, 1);
                }
            }

            // If this is a valid level
            if (i < collectableCount)
            {
                // Show the new picture if found
                if (level.collectablesFound[i])
                {
                    collectables[i].sprite = collectableFound;

                    // Make the actual collectable bigger again (after possibly reducing it's size, see above)
                    collectables[i].rectTransform.localScale = new Vector3(1.3f, 1.3f, 1);
                }
            }
            else
            {
                collectables[i].gameObject.SetActive(false);
            }
        }
    }

    /**
     * This function updates the visuals of the checkpoints shown on this level, to match what has been reached.
     */
    public void UpdateCheckpointButtons()
    {
        bool exhibitorMode = false;

        // Check if exhibitor mode is on
        if (gameManager == null)
        {
            gameManager = GameManager.Instance;
        }
        if (gameManager.GameMode == GameManager.GameModes.Exhibitor)
        {
            exhibitorMode = true;
        }

        // Get checkpoint counts
        int checkpointsReached = level.CheckpointReached;
        int totalCheckpoints = level.totalCheckpoints;

        // Check the image arrays
        for (int i = 0; i < checkpointButtons.Length; i++)
        {
            // If this is within the bounds of the checkpoints
            if (i < totalCheckpoints)
            {
                // If the level is incomplete
                if (level.complete == false)
                {
                    // If this should be locked 
                    if (i >= checkpointsReached && i > 0 && !exhibitorMode)
                    {
                        // Turn off the image. UNITY BUG: Do not set button Image to false visually... crashes editor :(
                        checkpointButtons[i].interactable = false;
                    }
                    else
                    {
                        checkpointButtons[i].interactable = true;
                    }
                }
                else
                {
                    checkpointButtons[i].interactable = true;
                }
            }
            else
            {
                // Remove the associated button
                checkpointButtons[i].gameObject.SetActive(false);
            }
        }

        // Set the last checkpoints visual
        checkpointButtons[totalCheckpoints - 1].GetComponent<Image>().sprite = doorButton;

        // Check that the level has it's selectable button set up correctly
        if (!level.complete)
        {
            if (checkpointsReached > 0)
            {
                // CheckpointReached counts from 1, so the reached checkpoint's button is at index
                // reached minus one.
                int selectableButton = checkpointsReached - 1;
                // Never select the final checkpoint
                if (selectableButton == level.totalCheckpoints)
                {
                    selectableButton--;
                }

                var selectButton = checkpointButtons[selectableButton];

                // Find the right navigation
                var nav = selectButton.navigation;
                nav.mode = Navigation.Mode.Explicit;

                // Remove it's dedication to anything below it. (Removing Restart as a menu option)
                nav.selectOnDown = null;
                // Navigation is a struct, so the modified copy must be assigned back to the button
                // to take effect.
                selectButton.navigation = nav;
            }
        }
    }

    /**
     * Used to "open" the level once clicked. \n\n
     *
     * If this level isn't locked or unavailable, move to the selection screen. \n
     * If this level is unavailable, the level will wiggle objects to indicate it's locked.
     */
    public void LevelSelected()
    {
        // Prevent inputs during these processes
        if (mainMenuManager.CanOpenLevels && mainMenuManager.CanInteract)
        {
            // Show this button in header
            myPage.SelectButton(this);

            // Whether or not to show the continue screen
            bool showContinueMenu = false;

            // If the level is unlocked
            if (!locked && !coinsNeeded)
            {
                // If the player hasn't reached another checkpoint
                if (checkpointReached == 0 || checkpointReached == 1)
                {
                    // Load straight into incomplete levels, unless in exhibitor mode
                    if (!level.complete && GameManager.Instance.GameMode != GameManager.GameModes.Exhibitor)
                    {
                        mainMenuManager.SwitchMenuState(MainMenuManager.MenuStates.LevelSelected);

                        // SwitchMenuState runs first, so LoadLevel still passes its CanOpenLevels
                        // and CanInteract check only if that state change leaves both flags set.
                        LoadLevel(checkpointReached);
                    }
                    else
                    {
                        // If they've already finished it, or it's exhibitor mode, let the player select from a menu
                        showContinueMenu = true;
                    }
                }
                else
                {
                    // Let the player select from a menu
                    showContinueMenu = true;
                }
            }
            else
            {
                // Press the button, and play a mean sound
                anim.SetTrigger("Pressed");
                AudioManager.Instance.PlaySoundEffect(lockedSound);
            }

            // If the continue menu wants to be displayed
            if (showContinueMenu)
            {
                mainMenuManager.SwitchMenuState(MainMenuManager.MenuStates.LevelSelected);
                // Open the images for level selection
                anim.SetBool("Continue", true);

                // Select the button of the last checkpoint reached
                int buttonToSelect = 0;
                if (checkpointReached != 0)
                {
                    // With checkpointReached 3, the button at index 2 is selected; 0 selects the
                    // first button.
                    buttonToSelect = checkpointReached - 1;
                    // Never select past the final checkpoint
                    if (buttonToSelect == level.totalCheckpoints)
                    {
                        buttonToSelect--;
                    }
                }

                // Set the correct checkpoint button to show as selected
                var selectButton = checkpointButtons[buttonToSelect];
                selectButton.Select();
                // Select alone may not raise OnSelect on the target, so it is called directly with
                // no event data.
                selectButton.OnSelect(null);

                // Show the statistics for the achievement hunters
                mainMenuManager.UpdateCheckpointStats(level, buttonToSelect);
            }
        }
    }

    /**
     * This script will load the selected level.
     * 
     * If checkpoint, the player selected to load from expect an additional cutscene to play.
     */
    public void LoadLevel(int checkpoint)
    {
        // Prevent inputs during these processes
        if (mainMenuManager.CanOpenLevels && mainMenuManager.CanInteract)
        {
            // Set the checkpoint reset the game to
            gameManager.CurrentCheckpoint = checkpoint;

            // Set the world and level to find the correct level on the next scene
            gameManager.loadedWorld = myWorld;
            gameManager.loadedLevel = myLevel;

            // Save the world and level for the main menu selection logic
            LevelManager.Instance.LastLevelOpened = myLevel;
            LevelManager.Instance.LastWorldOpened = myWorld;

            // Prevent any further inputs
            mainMenuManager.CanInteract = false;

            // Update the animator to hide the menu
            anim.SetTrigger("Pressed");

            // Load the level after a time
            StartCoroutine(mainMenuManager.WaitAndLoadLevel(myWorld, myLevel));
        }
    }

    // Use this for initialization
    void Start ()
    {
        gameManager = GameManager.Instance;
    }

    public void SelectOnHover()
    {
        button.Select();
        button.OnSelect(null);
    }

    public void OnSelect(BaseEventData eventData)
    {
        myPage.SelectButton(this);
    }
}
