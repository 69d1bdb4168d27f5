/*
 * Tracks one puzzle checkpoint's state, its undo history and its solve statistics. Awake finds
 * this checkpoint's position in CheckpointManager's array, and Start compares that index with
 * GameManager's current checkpoint to choose incomplete, active or complete. SwitchCheckpointState
 * then sets up or shuts down the checkpoint's buttons, laser platforms, levers and messages, and a
 * completion pushes a restore point onto the current checkpoint's stack. LoadRestorePoint pops the
 * newest restore point and moves players back to the one before it. Update and the counters build
 * the time, move and undo figures that CheckpointSolved_SaveStats writes into the level's best
 * records.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Checkpoint : MonoBehaviour
{
    #region Declarations
    /// <summary>
    /// Snapshot pushed onto restorePoints: the waypoint each player stood on, plus the levers and
    /// sleds the players had triggered when it was taken.
    /// </summary>
    public class RestorePoint
    {
        public class PlayerStore
        {
            public Player player;
            public Waypoint currentWaypoint;
        }
        public List<PlayerStore> playerStores;
        public List<Lever> leverStores;
        public List<MoveableSled> sledsTriggered;
    }

    /// <summary>
    /// Undo stack with the newest point last. LoadRestorePoint restores players to the
    /// second-to-last entry and discards the last, so an undo needs at least two entries.
    /// </summary>
    public List<RestorePoint> restorePoints;
  
    /// <summary>
    /// Only runes and exitDoor change how PlayersOnCheckpoint counts; under the other modes it
    /// returns zero.
    /// </summary>
    public enum CheckpointModes
    {
        exitDoor,
        runes,
        basic,
        HardMode,
        Normal
    }
    [Header("Current State")]
    public CheckpointModes checkpointMode;    
    public enum CheckpointStates
    {
        incomplete,
        active,
        complete
    }
    public CheckpointStates checkpointState;
    public CheckpointRunes CheckpointRunes;

    /// <summary>
    /// Position of this checkpoint in CheckpointManager's array, set in Awake, and 0 if this
    /// checkpoint is not found there. Index 0 is treated as already complete and has no stats slot.
    /// </summary>
    int checkpointIndex;


    /// <summary>
    /// When true, activating the checkpoint highlights the buttons on its first three waypoints.
    /// </summary>
    [SerializeField] private bool AutoActivateCheckpointButtons = true;
    #region Manual Connections
    /// <summary>
    /// PlayersOnCheckpoint scans every waypoint here, while SwitchCheckpointButtonStates and the
    /// rune snap touch only the first three.
    /// </summary>
    [Header("Manual Connections")]
    public Waypoint[] waypoints;
    /// <summary>
    /// Queued when the checkpoint becomes active more than three seconds after level load; only the
    /// first message can set the popup movement flags.
    /// </summary>
    public UIMessage[] messages;
    #endregion

    #region Auto Populated
    [Header("Auto Populated")]    
    public List<GroundButton> moveableButtons;
    public List<LaserPlatform> laserPlatforms;
    public List<Lever> levers;
    public List<MultiGroundButtonEvent> multiGroundButtonEvents;
    [SerializeField]
    [ReadOnly]
    int movesToSolve;
    /// <summary>
    /// Undos are added to CheckpointManager.NextCheckpoint by LoadRestorePoint, not to the
    /// checkpoint that handled the undo.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    int undoCounter;
    /// <summary>
    /// Seconds added up by Update while the checkpoint is active and play is neither paused nor
    /// blocked.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    float timeToSolve;
    /// <summary>
    /// Freezes timeToSolve while set.
    /// </summary>
    public bool StopTimer;
    #endregion
    #region Achievements
    /// <summary>
    /// Number of undos needed inside one window to unlock achievement 5.
    /// </summary>
    const int undoAchievementAmount = 12;
    /// <summary>
    /// Window length in seconds, counted from the first undo of a run.
    /// </summary>
    float undoAchievementInterval = 5f;
    /// <summary>
    /// Time.time at which the current undo window ends.
    /// </summary>
    float undoAchievementTimeout;
    [SerializeField] int undoCountAchievement;
    #endregion


    #region Save State
    /// <summary>
    /// Builds a new restore point from every non-null player's current waypoint and their triggered
    /// levers and sleds, marks the next checkpoint's already triggered multi-button events, then
    /// appends the point. The lists are new and filled item by item, so later changes to a player's
    /// lists don't alter a stored point, though the levers and sleds themselves are shared
    /// references.
    /// </summary>
    public void SaveRestorePoint()
    {
        
        RestorePoint newRestorePoint = new RestorePoint()
        {
            playerStores = new List<RestorePoint.PlayerStore>(),
            leverStores = new List<Lever>(),
            sledsTriggered = new List<MoveableSled>()
        };

        foreach (Player player in PlayerManager.Instance.player)
        {
            if (player != null)
            {
                newRestorePoint.playerStores.Add(new RestorePoint.PlayerStore() { player = player, currentWaypoint = player.currentWaypoint });

                if (player.leversTriggered.Count > 0)
                {
                    foreach (Lever lever in player.leversTriggered)
                    {                                                                      
                        if(lever!=null)
                        {
                            newRestorePoint.leverStores.Add(lever);                          
                        }
                    }
                }
                if(player.sledsTriggered.Count>0)
                {
                    foreach (MoveableSled sled in player.sledsTriggered)
                    {
                        if(sled!=null)
                        {
                            newRestorePoint.sledsTriggered.Add(sled);
                        }                                                                       
                    }
                }
            }
        }
        // Each multi-button event that has already triggered on the next checkpoint gets
        // RestorePointReset set. Nothing here clears the flag, so an event is marked only once.
        Checkpoint nextCheckpoint = CheckpointManager.Instance.NextCheckpoint;

        if (nextCheckpoint != null)
        {
            foreach (MultiGroundButtonEvent multiButtonEvent in nextCheckpoint.multiGroundButtonEvents)
            {
                if (multiButtonEvent != null)
                {
                    if (!multiButtonEvent.RestorePointReset)
                    {
                        if(multiButtonEvent.Triggered)                        
                            multiButtonEvent.RestorePointReset = true;                        
                    }
                }
            }
        }

        // Creates the stack if it is missing; Awake normally creates it already.
        if (restorePoints == null)        
            restorePoints = new List<RestorePoint>();
        
        restorePoints.Add(newRestorePoint);
    } 

    /// <summary>
    /// Undo entry point, also exposed as an inspector button, and ignored during a camera
    /// transition. If any player is moving it only halts those moves and keeps the stack.
    /// Otherwise, with at least two restore points, it rewinds players to the second-to-last point
    /// and drops the last.
    /// </summary>
    [Button]
    public void LoadRestorePoint()
    {
        if (!CameraMaster.Instance.CamInTransition)
        {
            if (PlayerManager.Instance.playersMoving != 0)
            {
                AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Undo");
                // Walks player slots 1 to 3 and stops each one that still has path left; slot 0 is
                // not touched.
                for (int i = 1; i < 4; i++)
                {
                    Player player = PlayerManager.Instance.player[i];
                    if (PlayerManager.Instance.player[i].thePath.Count != 0)
                    {
                        player.StopCurrentMove(false);
                    }
                }
            }
            else if (restorePoints.Count > 1)
            {
                if (CheckpointManager.Instance.NextCheckpoint != null)
                {
                    CheckpointManager.Instance.NextCheckpoint.IncrementUndoCounter();
                }

                // Achievement 5 needs 12 undos within 5 seconds of the first one. For example, a
                // first undo at t=10 sets the window end to 15 and the count to 1, and the 12th
                // undo before t=15 unlocks it. Later undos don't extend the window, and the first
                // undo after it ends starts a new window at count 1.
                if (!AchievementManager.Instance.AchievementUnlocked(5))
                {
                    float newTime = Time.time;
                    if (newTime < undoAchievementTimeout)
                    {
                        undoCountAchievement++;
                        // The == test fires only on exactly the 12th undo of a window.
                        if (undoCountAchievement == undoAchievementAmount)
                        {
                            AchievementManager.Instance.UnlockAchievement(5);
                        }
                    }
                    else
                    {
                        undoAchievementTimeout = newTime + undoAchievementInterval;
                        undoCountAchievement = 1;
                    }
                }

                AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Undo");
                // The second-to-last point is the state to return to; the last point only supplies
                // the sleds and levers to reset before it is discarded.
                RestorePoint activeRestorePoint = restorePoints[restorePoints.Count - 2]; //currentRestorePoint
                RestorePoint removeRestorePoint = restorePoints[restorePoints.Count - 1]; //saveRestorePoint

                //Sleds
                foreach (MoveableSled sled in removeRestorePoint.sledsTriggered)
                {                       
                    // Sleds triggered in the discarded step may start their lerp again.
                    sled.canTriggerLerp = true;                    
                }
                
                //Player
                foreach (RestorePoint.PlayerStore playerStore in activeRestorePoint.playerStores)
                {
                    // Players whose stored waypoint matches where they now stand are left
                    // untouched.
                    if (playerStore.currentWaypoint != playerStore.player.currentWaypoint)
                    {
                        Waypoint oldW = playerStore.player.currentWaypoint;
                        Waypoint newW = playerStore.currentWaypoint;

                        playerStore.player.currentWaypoint = newW;
                        // The player's body and its button both move to the restored tile.
                        playerStore.player.playerMovement.transform.position = newW.transform.position;
                        playerStore.player.button.transform.position = newW.transform.position;
                        playerStore.player.Master = newW;
                        newW.globals.PlayerUsing = playerStore.player.playerNumber;
                        // The new tile's button lights as active only when it isn't inactive and
                        // belongs to this player or to player 0.
                        if (newW.globals.myButton != null && newW.globals.myButton.currentState != GroundButton.ButtonStates.inactive)
                        {
                            if (newW.globals.myButton.player == playerStore.player.playerNumber || newW.globals.myButton.player == 0)
                            {
                                newW.globals.myButton.SwitchButtonState(GroundButton.ButtonStates.active, true);
                            }
                        }

                        // Membership changes only when the two tiles sit on different moveables.
                        // If just one tile has a moveable, the player leaves or joins that one
                        // alone. The same moveable on both tiles means no change.
                        if (newW.globals.myMoveable != null && oldW.globals.myMoveable != null)
                        {
                            if (newW.globals.myMoveable != oldW.globals.myMoveable)
                            {
                                oldW.globals.myMoveable.RemovePlayer(playerStore.player.playerNumber, true);
                                newW.globals.myMoveable.AddPlayer(playerStore.player.playerNumber, true);
                            }
                        }
                        else
                        {
                            if (oldW.globals.myMoveable != null)
                            { oldW.globals.myMoveable.RemovePlayer(playerStore.player.playerNumber, true); }

                            if (newW.globals.myMoveable != null)
                            { newW.globals.myMoveable.AddPlayer(playerStore.player.playerNumber, true); }
                        }

                        // The old tile is cleared after the new one is claimed, unless another
                        // player was restored onto it. Only a cleared tile's button drops back to
                        // highlighted, unless it is inactive.
                        if (oldW.globals.PlayerUsing == playerStore.player.playerNumber)
                        {
                            oldW.globals.PlayerUsing = 0;
                            if (oldW.globals.myButton != null && oldW.globals.myButton.currentState != GroundButton.ButtonStates.inactive)
                            {
                                oldW.globals.myButton.SwitchButtonState(GroundButton.ButtonStates.highlighted, true);
                            }
                        }

                        // Chooses the restored player's pose. A non-active player on a laser
                        // bridge gets LaserIdle. On a button tile, a door gives AtDoor_InGame,
                        // then the active player gets Idle and the others Sitting. On any other
                        // tile, the active player gets Idle and the others Sitting.
                        if (newW.tileOption==Waypoint.TileType.LaserBridge &&playerStore.player.playerNumber!=PlayerManager.Instance.activePlayer)
                        {
                            playerStore.player.SwitchPlayerState(Player.PlayerStates.LaserIdle);
                        }
                        else if(newW.globals.myButton!=null)
                        {
                            if (newW.globals.myButton.buttonDoor!=null)
                            {
                                playerStore.player.SwitchPlayerState(Player.PlayerStates.AtDoor_InGame);
                            }
                            else if(playerStore.player.playerNumber==PlayerManager.Instance.activePlayer)
                            {
                                playerStore.player.SwitchPlayerState(Player.PlayerStates.Idle);
                            }
                            else
                            {
                                playerStore.player.SwitchPlayerState(Player.PlayerStates.Sitting);
                            }
                        }
                        else if(playerStore.player.playerNumber==PlayerManager.Instance.activePlayer)
                        {
                            playerStore.player.SwitchPlayerState(Player.PlayerStates.Idle);
                        }
                        else
                        {
                            playerStore.player.SwitchPlayerState(Player.PlayerStates.Sitting);
                        }
                    }
                }

                // Levers triggered in the discarded step are reset after the players have moved.
                foreach (Lever lever in removeRestorePoint.leverStores)
                {
                    lever.ResetLever();
                }

                // Pops the newest point so the second-to-last becomes the top, and each further
                // undo steps back one more.
                restorePoints.Remove(restorePoints[restorePoints.Count - 1]);
            }
        }
        
    }
    #endregion
    #endregion Save State

    #region Interactions
    /// <summary>
    /// Counts occupied waypoints by mode. exitDoor counts every occupied tile. runes counts only
    /// tiles held by the player they are marked for whose button isn't inactive. Other modes give
    /// 0. For example, in runes mode, occupants 1, 3 and 0 on tiles marked 1, 2 and 3 count 1.
    /// </summary>
    public int PlayersOnCheckpoint
    {
        get
        {
            int count = 0;

            for (int i = 0; i < waypoints.Length; i++)
            {
                if (waypoints[i].globals.PlayerUsing != 0)
                {
                    if (checkpointMode == CheckpointModes.runes)
                    {
                        if (waypoints[i].globals.playerSpecificTile == waypoints[i].globals.PlayerUsing)
                        {
                            if (waypoints[i].globals.myButton.currentState != GroundButton.ButtonStates.inactive)
                            {
                                count++;
                            }
                        }
                    }
                    else if (checkpointMode == CheckpointModes.exitDoor)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }

    public int CheckpointIndex
    {
        get
        {
            return checkpointIndex;
        }
    }


    public int MovesToSolve
    {
        get
        {
            return movesToSolve;
        }
    }
    /// <summary>
    /// This method is the only way the count rises; CheckpointSolved_SaveStats compares the total
    /// with the level's best move count.
    /// </summary>
    public void IncrementMoveCounter()
    {
        movesToSolve++;
    }

    public void IncrementUndoCounter()
    {
        undoCounter++;
    }

    #endregion Interactions

    #region Setup Checkpoint Button Stuff
    /// <summary>
    /// Looks up this checkpoint by reference in CheckpointManager's array, stopping at the first
    /// match, and starts an empty undo stack.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < CheckpointManager.Instance.checkpoints.Length; i++)
        {
            if (this == CheckpointManager.Instance.checkpoints[i])
            {                
                checkpointIndex = i;
                break;
            }
        }
        restorePoints = new List<RestorePoint>();
    }
    /// <summary>
    /// Sets the initial state from GameManager's current checkpoint. For example, with current 2,
    /// checkpoints 0 and 1 are complete, 2 is active, and 3 and later are incomplete. Index 0 is
    /// always complete, so when current is 0 no checkpoint starts active.
    /// </summary>
    public virtual void Start()
    {
        undoCounter = 0;
        int currentCheckpoint = GameManager.Instance.CurrentCheckpoint;
        if (checkpointIndex < currentCheckpoint || checkpointIndex == 0)
        {
            SwitchCheckpointState(CheckpointStates.complete);
        }
        else if (checkpointIndex == currentCheckpoint)
        {            
            SwitchCheckpointState(CheckpointStates.active);
        }
        else
        {            
            SwitchCheckpointState(CheckpointStates.incomplete);
        }
    }
    #endregion Setup Checkpoint Button

    #region Update Checkpoint

    /// <summary>
    /// Solve time advances only while the checkpoint is active, the game is unpaused, the timer
    /// isn't stopped and both PlayerManager movement gates are open.
    /// </summary>
    void Update()
    {
        if (checkpointState == CheckpointStates.active)
        {
            if (!GameManager.Instance.Pause && !StopTimer && PlayerManager.Instance.checkpoint_canMovePlayers && PlayerManager.Instance.popup_canMovePlayers)
            {
                timeToSolve += Time.deltaTime;
            }
        }
    }

    #endregion

    #region Checkpoint State
    /// <summary>
    /// Touches only waypoints 0 to 2 and passes no reset.
    /// </summary>
    public void SwitchCheckpointButtonStates(GroundButton.ButtonStates target)
    {
        for (int i = 0; i < 3; i++)
        {
            waypoints[i].globals.myButton.SwitchButtonState(target,false);
        }
    }
    /// <summary>
    /// Stores the new state first, then applies its effects; incomplete has none beyond that.
    /// Checkpoint 0 skips the active and complete setup, but its completion can still save a
    /// restore point.
    /// </summary>
    public virtual void SwitchCheckpointState(CheckpointStates target)
    {                
        checkpointState = target;
        switch (target)
        {
            case CheckpointStates.active:
                if (checkpointIndex > 0)
                {                    
                    for (int i = 0; i < moveableButtons.Count; i++)
                    {
                        if (moveableButtons[i] != null)
                        {
                            moveableButtons[i].SwitchButtonState(GroundButton.ButtonStates.highlighted, false);
                        }
                    }                   
                    // Opens the active player's laser platforms through a coroutine; skipped when
                    // no player is active.
                    if (PlayerManager.Instance.activePlayer > 0)
                    {
                        StartCoroutine(PlayerManager.Instance.player[PlayerManager.Instance.activePlayer].OpenLaserPlatforms(true));                       
                    }
                    if (AutoActivateCheckpointButtons)
                    {
                        SwitchCheckpointButtonStates(GroundButton.ButtonStates.highlighted);
                    }
                    // Messages are queued only after the first three seconds of the level, so
                    // states set by Start during loading stay silent.
                    if (Time.timeSinceLevelLoad > 3f)
                    {
                        for (int i = 0; i < messages.Length; i++)
                        {
                            // Every message is queued, but only the first can take the popup
                            // movement and switch flags and a one-second delay. A Chat first
                            // message gets none of these when dialogue is off.
                            if (i == 0)
                            {
                                bool appearMessage = true;
                                if (!GameManager.Instance.Dialogue)
                                {
                                    if (messages[i].messageType == UIMessage.MessageTypes.Chat)
                                    {
                                        appearMessage = false;
                                    }
                                }
                                if (appearMessage)
                                {
                                    PlayerManager.Instance.popup_canMovePlayers = messages[i].canMovePlayersWhileActive;
                                    PlayerManager.Instance.popup_canSwitchPlayers = messages[i].canSwitchPlayersWhileActive;
                                    messages[i].appearDelay = 1f;
                                }
                                
                            }
                            messages[i].AddToMessageList();
                        }
                    }
                }
                break;

            case CheckpointStates.complete:
                // Shuts down the checkpoint's tiles: laser platforms are deactivated, moveable
                // buttons made inactive, levers activated and multi-button events fired.
                if (checkpointIndex > 0)
                {
                    for (int i = 0; i < laserPlatforms.Count; i++)
                    {
                        if (laserPlatforms[i] != null)
                        {
                            laserPlatforms[i].ActivateTile(false);
                        }
                    }
                    for (int i = 0; i < moveableButtons.Count; i++)
                    {
                        if (moveableButtons[i] != null)
                        {
                            moveableButtons[i].SwitchButtonState(GroundButton.ButtonStates.inactive, false);
                        }
                    }
                    for(int i = 0; i < levers.Count; i++)
                    {
                        if(levers[i] != null)
                        {
                            levers[i].ActivateTile(true);
                        }
                    }
                    for (int i = 0; i < multiGroundButtonEvents.Count; i++)
                    {
                        if (multiGroundButtonEvents[i] != null)
                        {
                            multiGroundButtonEvents[i].TriggerEvent();
                        }
                    }
                }
                // Saves on CheckpointManager's current checkpoint, not on this one. It runs only
                // after the first second, so completions set by Start at load add no restore
                // point.
                if (Time.timeSinceLevelLoad > 1f)
                {
                    CheckpointManager.Instance.CurrentCheckpoint.SaveRestorePoint();
                }
                break;
        }
    }
    #endregion

    #region Save Checkpoint Results
    /// <summary>
    /// Writes this checkpoint's results into slot checkpointIndex-1 of the current level's records,
    /// then stores the reached checkpoint, disables the undo button and saves. Checkpoint 0, and
    /// calls in the first second, skip the records.
    /// </summary>
    public void CheckpointSolved_SaveStats()
    {
        LevelManager.Level currentLevel = LevelManager.Instance.CurrentLevel;

        if (checkpointIndex > 0)
        {
            if (Time.timeSinceLevelLoad > 1f)
            {
                // A stored time of 0 or less counts as unset. For example, a stored 30 with a
                // solve of 42.5 keeps 30, while a stored 0 takes 42.5.
                if (currentLevel.bestTime[CheckpointIndex-1] <= 0 || timeToSolve < currentLevel.bestTime[CheckpointIndex - 1])
                {
                    currentLevel.bestTime[CheckpointIndex - 1] = timeToSolve;
                }
                // Moves follow the same rule: a non-positive record is unset, and the lower count
                // wins.
                if (currentLevel.bestMoveCount[CheckpointIndex-1] <= 0 || MovesToSolve < currentLevel.bestMoveCount[CheckpointIndex - 1])
                {
                    currentLevel.bestMoveCount[CheckpointIndex - 1] = MovesToSolve;
                }
                // Only a negative undo record counts as unset, so 0 undos is a valid best.
                // Achievement 14 is checked only when a zero-undo solve in world 3 sets a first or
                // better record.
                if (currentLevel.undoCount[CheckpointIndex - 1] < 0 || undoCounter < currentLevel.undoCount[CheckpointIndex - 1])
                {
                    currentLevel.undoCount[CheckpointIndex - 1] = undoCounter;
                    if (undoCounter == 0 && GameManager.Instance.loadedWorld == 3)
                    {
                        if (!AchievementManager.Instance.AchievementUnlocked(14))
                        {
                            AchievementManager.Instance.UnlockAchievement(14);
                        }
                    }
                }

            }
        }

        // These steps run even for checkpoint 0 and for calls in the first second.
        currentLevel.CheckpointReached = GameManager.Instance.CurrentCheckpoint;     
        CameraUI.Instance.undoButton.interactable = false;
        LevelManager.Instance.SaveData();
    }

    #endregion
}
