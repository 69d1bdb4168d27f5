using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.EventSystems;

/**
 * Which players can be switched to while a popup overrides the controls
 */
public enum Players
{
    None,
    All
}

/**
 * The object that will hold all the details about the player.
 * 
 * The Player Manager can control if the player can even move between checkpoints, but after that, the Checkpoint Manager is in control
 */
public class PlayerManager : MonoBehaviour
{
    #region Action
    /**
     * Get the active player from this instance of the Player Manager
     */
    public Player ActivePlayer
    {
        get
        {
            // Reads through the static Instance rather than this object, so a duplicate manager
            // that has not yet been destroyed still reports the surviving manager's player.
            return Instance.player[Instance.activePlayer];
        }
    }
    #endregion

    #region Events/Enums

    /**
    * Changes how input is allowed to be registered from the player
    */
    public enum InputModes
    {
        normal,
        door,
        justBreakables,
        noInput
    }
    #endregion

    #region Instance
    /// <summary>
    /// Set in Awake by the first manager to wake; every later copy destroys itself, so all code
    /// reaches the players through this field.
    /// </summary>
    [HideInInspector] public static PlayerManager Instance;

    private GameManager gameManager;
    #endregion

    #region Library Assets
    // Prefab for the player
    [Header("Library Assets")]
    public GameObject playerPrefab;
    // Materials for players
    public Material[] playerMaterials;

    // Main camera object for access to it's transform
    private Camera camera;
    // Stores the current values of this instances 
    private CameraMaster cameraMaster;

    #endregion

    #region Current Check Variables

    // Array of all players currently set up
    public Player[] player;
    #endregion

    #region Current Settings

    // The currently player selected for being moved
    [Header("Current Settings")]
    public int activePlayer = 0;

    // Total amount of players moving currently. Useful for moving players between locations and winning checks
    public int playersMoving;
    // Speed that the player can switch where they are able to go
    [SerializeField]
    float nextCharacterSwitchInterval = 0.2f;

    /// <summary>
    /// Compared against Time.time in SwitchPlayer; zero lets the first switch of a level happen at
    /// once.
    /// </summary>
    private float nextCharacterSwitchTime = 0.0f;
    #endregion

    [Header("Overrides")]
    #region Checkpoint Overrides
    // Check if the player can move at the current checkpoint.
    public bool checkpoint_canMovePlayers;

    // Check if the player can switch the players they are playing.
    [EnumToggleButtons]
    public Players popup_canSwitchPlayers;

    // Check if the player can move at the current checkpoint.
    public bool popup_canMovePlayers;

    // Overrides BreakablesOnly option while teleporter running
    public InputModes inputMode;

    #endregion

    #region Global Controls
    // The players speed while moving
    [Header("Global Controls")]
    public float playerSpeed = 3.5f;
    #endregion

    private void Awake ()
    {
        // Ensure that only one staff object exists, and that this is the single signled staff object
        if (Instance == null)
        {
            // DontDestroyOnLoad only works on root objects, so the manager is detached from any
            // parent first.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start ()
    {
        gameManager = GameManager.Instance;
    }

    // Reset the players path positions between each level.
    public void ResetSettings()
    {
        switch (GameManager.Instance.GameState)
        {
            case GameManager.GameStates.InGame:
                nextCharacterSwitchTime = 0.0f;
                // Reset Checkpoint overrides
                checkpoint_canMovePlayers = true;
                popup_canMovePlayers = true;
                popup_canSwitchPlayers = Players.All;
                // Default inputs to normal

                camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
                cameraMaster = CameraMaster.Instance;

                // Set to three at each level start, one count per player slot 1 to 3.
                playersMoving = 3;

                // Switch to not allowing movement on the Rune, so we can click through it
                if (CheckpointManager.Instance.CurrentCheckpoint == CheckpointManager.Instance.checkpoints[CheckpointManager.Instance.checkpoints.Length - 1])
                {
                    // The final checkpoint is the rune, so input is held to breakables-only for
                    // half a second before door mode begins and a click can pass through it.
                    SwitchInputMode(InputModes.door, .5f);
                }
                // Prevent flickering from clicking too quickly
                else if (GameManager.Instance.CurrentCheckpoint == 0)
                {
                    // At the first checkpoint, normal input waits five seconds; later checkpoints
                    // wait only half a second.
                    SwitchInputMode(InputModes.normal, 5);
                }
                else
                {
                    SwitchInputMode(InputModes.normal, .5f);
                }

                //  Set the starting position and action of player objects
                for (int i = 1; i < 4; i++)
                {
                    // Player slots run 1 to 3 here and throughout; slot 0 is never reset, stopped
                    // or toggled, so the player array needs at least four entries.
                    player[i].ResetPlayer();
                }
                // Zero matches no real player slot, so the forced SwitchPlayer below always sees a
                // different player and runs its full switch.
                activePlayer = 0;

                // Turn off the players that are closed or need to start up
                int pNum = 2;

                Checkpoint checkpointToCheck = CheckpointManager.Instance.CurrentCheckpoint;
                // If this is not the first checkpoint, make sure the closing animation plays correctly.
                if (GameManager.Instance.CurrentCheckpoint != 0)
                {
                    // After the first checkpoint, the previous checkpoint's waypoints are checked
                    // so its closing animation plays correctly.
                    checkpointToCheck = CheckpointManager.Instance.PreviousCheckpoint;
                }

                // Check the current checkpoints waypoints for closing and starting commands
                foreach (Waypoint waypoint in checkpointToCheck.waypoints)
                {
                    // Only an animClip value of 2 marks opening; if several waypoints match, the
                    // last one wins, and with none the default of player 2 stays.
                    if (waypoint.globals.animClip == 2)     // If it is OPENING
                    {
                        pNum = waypoint.globals.playerSpecificTile; // Make sure you don't turn off the player
                    }
                }

                // This determines if we need to close some players or not
                if (GameManager.Instance.TurnPlayersOffInstantly)
                {
                    for (int i = 1; i < 4; i++)
                    {
                        player[i].anim.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Forced so the switch interval cannot block it, and stopMove halts the chosen
                    // player's current move.
                    SwitchPlayer(pNum, true, true);
                }
                // Saved only after players are reset and selected, so the restore point holds this
                // state.
                CheckpointManager.Instance.CurrentCheckpoint.SaveRestorePoint();
                break;
            case GameManager.GameStates.Outro:
                SwitchInputMode(InputModes.noInput);

                // Outro and Credits both return to checkpoint 0 and reset the players with all
                // input blocked.
                GameManager.Instance.CurrentCheckpoint = 0;
                for (int i = 1; i < 4; i++)
                {
                    player[i].ResetPlayer();
                }
                break;
            case GameManager.GameStates.Credits:
                SwitchInputMode(InputModes.noInput);

                GameManager.Instance.CurrentCheckpoint = 0;
                for (int i = 1; i < 4; i++)
                {
                    player[i].ResetPlayer();
                }
                break;
            default:
                break;
        }
    }

    // Stop all players that are in the middle of moving
    public void StopLevel()
    {
        for (int i = 1; i < 4; i++)
        {
            player[i].StopLevel();
        }
    }

    public void SwitchInputMode(InputModes targetMode)
    {
        inputMode = targetMode;
    }

    void SwitchInputMode(InputModes targetMode, float waitTime)
    {
        // Runs as a coroutine on this object, so it stops if the object is disabled before the
        // wait ends, leaving input at justBreakables.
        StartCoroutine(WaitAndSwitchInputMode(targetMode, waitTime));
    }
    IEnumerator WaitAndSwitchInputMode(InputModes targetMode, float waitTime)
    {
        // Switch to exiting mode
        inputMode = InputModes.justBreakables;

        // Wait for condition to be met
        yield return new WaitForSeconds(waitTime);

        inputMode = targetMode;
    }

    // Switch the current player
    public void SwitchPlayer(int pNum, bool stopMove, bool forceSwitch)
    {
        // Check if the player can switch to a new player 
        if (Time.time >= nextCharacterSwitchTime | forceSwitch)
        {
            // Move between them only if they are a different player (player should never be able to switch while moving)
            if (activePlayer != pNum)
            {
                // If player switch is not permitted on the next player
                if (player[pNum].currentWaypoint.globals.playerPathUsing != 0 && player[pNum].currentWaypoint.globals.playerPathUsing != pNum)
                {
                    player[pNum].Nope();
                    return;
                }

                // Set next player switch times
                nextCharacterSwitchTime = Time.time + nextCharacterSwitchInterval;

                // Get the current player
                activePlayer = pNum;

                // If it's not the first frame, play switch sound
                if (Time.timeSinceLevelLoad > .5f)
                {
                    AudioManager.Instance.PlaySoundEffect("event:/SFX/InGame/Character Selected");
                }

                // For each player
                for (int i = 1; i < 4; i++)
                {
                    // Toggle the players that are selected
                    if (i == activePlayer && CheckpointManager.Instance.CurrentCheckpoint.checkpointMode != Checkpoint.CheckpointModes.Normal)
                    {
                        player[i].playerAppearance.ToggleSelectionHighlight(true);
                    }
                    else if (i != activePlayer && player[i].playerAppearance.selected)
                    {
                        player[i].playerAppearance.ToggleSelectionHighlight(false);
                    }

                    // Mark the active player's colour as selected
                    if (i == activePlayer)
                    {
                        ColorManager.Instance.playerColors[i].anim.SetBool("Selected", true);
                    }
                    else
                    {
                        ColorManager.Instance.playerColors[i].anim.SetBool("Selected", false);
                    }
                }

                // For each player that is already moving, check they should be stopped
                for (int i = 1; i < 4; i++)
                {
                    if (player[i].moveComplete)
                    {
                        // If the player being turned off is not the one just switched to, move that player to sitting
                        if (i > 0 && i != pNum)
                        {
                            // Turn off laser beams 
                            StartCoroutine(player[i].OpenLaserPlatforms(false));

                            // Move player to sitting to indicate how to move
                            if (player[i].playerState != Player.PlayerStates.AtDoor_InGame)
                            {
                                StartCoroutine(player[i].Sitting_Into());
                            }
                        }
                        else if (i > 0 && i == pNum) // Else if the player is the one switched to, turn it on if it need too
                        {     // Turn on laser beams in case they were turned off
                            StartCoroutine(player[i].OpenLaserPlatforms(true));

                            // If the player being turned on was moved, then give a delay on movement
                            if (player[i].playerState != Player.PlayerStates.AtDoor_InGame)
                            {
                                // Blocks the newly selected player from moving for 0.35 seconds
                                // while its sitting-out animation plays.
                                player[i].canMoveTime = Time.time + 0.35f;
                                StartCoroutine(player[i].Sitting_OutOf());
                            }
                        }
                    }
                    else // If the player hasn't moved yet, just turn them on
                    {
                        if (i > 0 && i == pNum)
                        {
                            // Else if the player is at the door, don't do anything
                            if (player[i].playerState != Player.PlayerStates.AtDoor_InGame)
                            {
                                if (stopMove)
                                {
                                    // Stop moving if the player move has been stopped
                                    player[i].StopCurrentMove(false, false);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // If the player is clicked, and the player is not actually moving, let it be reselected. Or if it is already selected it will transfer to sleep mode
                if (ActivePlayer.thePath.Count == 0)
                {
                    ActivePlayer.Reselect();
                }
                else
                {
                    // Play switch sound
                    AudioManager.Instance.PlaySoundEffect("event:/SFX/InGame/Character Selected");
                }
            }
        }
    }

    public IEnumerator CheckpointReachedRune()
    {
        // Prevent movement while transitioning off
        checkpoint_canMovePlayers = false;
        // Disabled for the whole transition; this coroutine never turns it back on.
        CameraUI.Instance.undoButton.interactable = false;
        yield return new WaitForSeconds(.1f);

        // Incremented before the lookup, so index minus one is the checkpoint just solved.
        gameManager.CurrentCheckpoint++;
        Checkpoint previousCheckpoint = CheckpointManager.Instance.checkpoints[gameManager.CurrentCheckpoint - 1];
        yield return new WaitForSeconds(.1f);

        // A checkpoint without runes skips both the rune movement and saving its solved stats, but
        // the camera still advances.
        if (previousCheckpoint.CheckpointRunes != null)
        {
            previousCheckpoint.CheckpointRunes.StartMovement();
            previousCheckpoint.CheckpointSolved_SaveStats();
        }
        yield return new WaitForSeconds(.2f);
        cameraMaster.NextPosition();
    }
}
