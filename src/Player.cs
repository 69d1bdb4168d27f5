/*
 * Drives one player character through a tile-based puzzle level along a list of waypoints. Update
 * runs every frame: it pins the root transform to the Master waypoint, steps playerMovement along
 * thePath while it is non-empty, and runs a one-time arrival block when the path empties. Each
 * time a waypoint is reached, WaypointAction releases the old tile, claims the next one and
 * presses ground buttons, then either starts walking or starts a TileAction coroutine for ladders,
 * hops, boosts and teleports. When that coroutine ends it calls WaypointAction again to take the
 * next step. State shared with the other players lives in each waypoint's globals (PlayerUsing,
 * playerPathUsing, walkable), and Update does nothing until master and currentWaypoint are set, as
 * ResetPlayer does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class Player : MonoBehaviour
{
    #region inspector variables
    /// <summary>
    /// This number is compared with globals.PlayerUsing, playerPathUsing, playerSpecificTile and
    /// myButton.player, and it indexes PlayerManager.Instance.player. Those fields use 0 for "no
    /// player", so a player number of 0 would be read as an empty tile.
    /// </summary>
    [Tooltip("Player number with the index beginning at 1")]
    [Range(1, 3)]
    public int playerNumber;
    /// <summary>
    /// Update starts or continues a move along the path only once Time.time has passed this value.
    /// </summary>
    [HideInInspector]
    public float canMoveTime;

    [Header("Connected Attributes")]
    public Transform headJoint;
    /// <summary>
    /// While moving, MoveCharacter places the button transform at this joint's position every
    /// frame.
    /// </summary>
    public Transform shadowJoint;
    [Tooltip("This is the transform that actually walks around the level")]
    public Transform playerMovement; 
    [Tooltip("This is the transform that actually walks around the level")]
    public GameObject button;
    public PlayerAppearance playerAppearance;
    public Animator anim;
    /// <summary>
    /// The walk target is used only when GameManager.useWalkTargets is true. PathRequest locks it
    /// onto a reached target, and it is switched to inactive on arrival, on stop and when sitting.
    /// </summary>
    public WalkTarget walkTarget;
    #endregion
    #region private variables
    /// <summary>
    /// This offset is added to the tile position in the stopAtCurrentTile and stopAtNextTile modes.
    /// The one-argument SwitchMovementType resets it to zero.
    /// </summary>
    private Vector3 desiredOffset;
    /// <summary>
    /// This is the rotation the Master waypoint had when it was assigned. Update multiplies
    /// master's rotation by its inverse, so the root rotates only by how far that waypoint has
    /// turned since then.
    /// </summary>
    private Quaternion offsetRot;
    private Transform desiredTransform;
    /// <summary>
    /// SwitchRotationType ignores every request until this is true. The start-of-move block in
    /// Update sets it, and ResetPlayer clears it, so a freshly placed character keeps its spawn
    /// facing.
    /// </summary>
    private bool hasMoved;
    private Quaternion targetRotation;
    /// <summary>
    /// In lookAtCamera mode this is cleared once the turn is within one degree, which stops further
    /// slerping.
    /// </summary>
    private Transform lookTarget;
    public RotationTypes rotationType;

    [Header("In Game Settings")]
    public PlayerStates playerState;
    public MovementTypes movementType;
    /// <summary>
    /// thePath[0] is the waypoint being moved to next, and the last entry is the destination. An
    /// empty list means the player is standing still.
    /// </summary>
    public List<Waypoint> thePath = new List<Waypoint>();
    public bool moveComplete;
    public bool canControl;
    private bool switchToBoostOnce;
    /// <summary>
    /// TileAction sets this for moves that end in the boosted pose (JumpToNext, HopUp, the
    /// _IntoBoosted ladders, BoostUp_IntoBoosted, BoostDown). It clears it for plain ladders,
    /// BoostUp, HopDown and lever pulls. The value is fed to the FromBoosted animator parameter,
    /// and Sitting_Into skips blocking the tile while it is true.
    /// </summary>
    public bool boostedMode;
    public Waypoint currentWaypoint;
    /// <summary>
    /// WaypointAction copies thePath[0] into this field only when the path is non-empty; otherwise
    /// it keeps its earlier value.
    /// </summary>
    private Waypoint nextWaypoint;
    private Waypoint previousWaypoint;
    /// <summary>
    /// Distance per second used by MoveCharacter. TileAction scales it down during jumps and hops,
    /// for example to half speed for JumpToNext.
    /// </summary>
    private float speed = 3.5f;
    private string boost;
    /// <summary>
    /// Name of the animator integer parameter that JumpToNext resets to 0; ResetPlayer assigns the
    /// name.
    /// </summary>
    private string boostAction;
    /// <summary>
    /// Handle of the running TileAction. While it is set, Update skips its arrival logic,
    /// MoveCharacter will not advance on reaching a tile, and StopCurrentMove keeps one tile in the
    /// path.
    /// </summary>
    private IEnumerator tileActionCoroutine;
    /// <summary>
    /// These two one-shot flags re-arm each other: the start block in Update runs once when a path
    /// begins, and the arrival block runs once when the path ends.
    /// </summary>
    bool moveFinishedSetOnce;
    bool moveStartedSetOnce;
    /// <summary>
    /// Levers and sleds claimed by this player's moves. They are cleared whenever the current
    /// checkpoint saves a restore point.
    /// </summary>
    public List<Lever> leversTriggered = new List<Lever>();
    public List<MoveableSled> sledsTriggered = new List<MoveableSled>();

    /// <summary>
    /// This is the waypoint the root transform follows each frame. StopLevel nulls it, which halts
    /// Update entirely.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    Waypoint master;
    /// <summary>
    /// The setter moves the root onto the new waypoint but first records the world poses of the
    /// walking transform, button and walk target, then writes them back. Because of this,
    /// re-anchoring the root never makes the visible character jump.
    /// </summary>
    public Waypoint Master
    {
        get { return master; }
        set
        {
            // These poses must be captured before the root moves, because the objects move with it
            // otherwise.
            Vector3 walkTargetPosition = walkTarget.transform.position;
            Vector3 buttonPosition = button.transform.position;
            Quaternion buttonRotation = button.transform.rotation;
            Vector3 movementPosition = playerMovement.position;

            // offsetRot is set from the same rotation that is applied next, so the root's rotation
            // becomes identity at assignment. Later turns of the waypoint then show up through
            // Update.
            offsetRot = value.transform.rotation; 
            transform.rotation = value.transform.rotation * Quaternion.Inverse(offsetRot);
            transform.position = value.transform.position;

            playerMovement.position = movementPosition;
            button.transform.position = buttonPosition;
            button.transform.rotation = buttonRotation;
            walkTarget.transform.position = walkTargetPosition;
            // playerMovement takes on the waypoint's scale, so scaled tiles also scale the
            // character.
            playerMovement.transform.localScale = value.transform.localScale;
            
            master = value;
        }
    }

    /// <summary>
    /// Players whose tile this player's next step ran into, collected by WaypointAction. UseBooster
    /// only drives the first entry.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    List<Player> myBooster;

    /// <summary>
    /// FMOD event path played by OpenLaserPlatforms, with a pitch parameter that rises with each
    /// platform's index.
    /// </summary>
    [FMODUnity.EventRef]
    public string LaserOpenSound;
    [FMODUnity.EventRef]
    public string LaserCloseSound;
    
    #endregion

    #region public enumerators
    /// <summary>
    /// Selects how MoveCharacter moves playerMovement. noMovement matches no case there, so the
    /// position is left where TileAction put it.
    /// </summary>
    public enum MovementTypes
    {
        normalMovement,
        stopAtCurrentTile,
        stopAtNextTile,
        noMovement
    }
    /// <summary>
    /// These values serve both as the player's state and as a waypoint's moveMethod. WaypointAction
    /// walks for Walking and hands every other value to TileAction.
    /// </summary>
    public enum PlayerStates
    {
        Sitting,
        Sitting_Boosting,
        Idle,
        LaserIdle,
        Walking,
        Teleport,
        JumpToNext,
        HopDown,
        HopUp,
        HopOver,
        LadderUp1,
        LadderUp2,
        LadderDown1,
        LadderDown2,
        LadderUp1_IntoBoosted,
        LadderUp2_IntoBoosted,
        LadderDown1_IntoBoosted,
        LadderDown2_IntoBoosted,
        BoostUp,
        BoostDown,
        BoostUp_IntoBoosted,
        LeverPull, 
        LeverPull_FromBoosted,
        AtDoor_InGame
    }
    /// <summary>
    /// lookAtTarget and lookAwayFromTarget recompute their facing each frame from lookTarget.
    /// lookAtCamera uses the targetRotation computed once in SwitchRotationType.
    /// </summary>
    public enum RotationTypes
    {
        lookAtTarget,
        lookAwayFromTarget,
        lookAtCamera
    }
    #endregion

    #region public complex getters
    /// <summary>
    /// Value gathered from the path
    /// </summary>
    public Waypoint NextWaypoint
    {
        get
        {
            // On an empty path both getters return null instead of indexing.
            if (thePath.Count > 0)
            {
                return thePath[0];
            }
            else
                return null;
        }
    }

    /// <summary>
    /// Value gathered from the path
    /// </summary>
    public Waypoint TargetWaypoint
    {
        get
        {
            if (thePath.Count > 0)
            {
                return thePath[thePath.Count - 1];
            }
            else
                return null;
        }
    }

    #endregion

    #region private functions
    /// <summary>
    /// lookTarget is replaced on every accepted call. The mode and the camera facing are recomputed
    /// only when the mode actually changes, so a second lookAtCamera request in a row only swaps
    /// the target.
    /// </summary>
    private void SwitchRotationType(RotationTypes targetType,Transform target)
    {
        if (hasMoved == true)
        {
            lookTarget = target;
            if (rotationType != targetType)
            {
                rotationType = targetType;
                // When the current tile holds a checkpoint button, lookTarget is cleared, so the
                // character does not turn toward the camera at all.
                if (targetType == RotationTypes.lookAtCamera && target != null)
                {
                    if (currentWaypoint.globals.myButton != null && currentWaypoint.globals.myButton.buttonCheckpoint != null)
                        lookTarget = null;
                    if (lookTarget != null)
                    {
                        // The target point is flattened to the walker's height so the facing stays
                        // horizontal.
                        targetRotation = Quaternion.LookRotation(Vector3PlayerY(lookTarget.transform.position) - playerMovement.position);
                        Vector3 newRotation = targetRotation.eulerAngles;
                        // The integer Random.Range excludes its maximum, so the yaw is offset by a
                        // whole number of degrees from -50 to 49.
                        newRotation.y += Random.Range(-50, 50);

                        targetRotation = Quaternion.Euler(newRotation);
                    }
                }
            }
        }       
    }
    /// <summary>
    /// Sets the state and the animator's DoorMode, Laser and Sitting flags; only Idle, LaserIdle,
    /// Sitting and AtDoor_InGame have a case. With instant, the matching clip plays from its start,
    /// except the door clip, which plays from normalized time 1 (its end).
    /// </summary>
    public void SwitchPlayerState(PlayerStates targetState, bool instant = false)
    {
        playerState = targetState;
        bool transferRotation = true;
        switch (playerState)
        {
            // If this player's own checkpoint button on this tile is not inactive, the player
            // faces the rune target; otherwise it faces the camera.
            case PlayerStates.Idle:
                if (currentWaypoint.globals.myButton != null && currentWaypoint.globals.myButton.buttonCheckpoint != null
                    && currentWaypoint.globals.myButton.player == playerNumber)
                    {
                        if (currentWaypoint.globals.myButton.buttonCheckpoint.currentState != GroundButton.ButtonStates.inactive)
                        {
                            transferRotation = false;
                            SwitchRotationType(RotationTypes.lookAtTarget, currentWaypoint.globals.myButton.buttonCheckpoint.rune.runeTarget);
                        }
                    }
                if (transferRotation == true)
                    SwitchRotationType(RotationTypes.lookAtCamera, Camera.main.transform);
                if (instant == true)
                    anim.Play("Idle", 0, 0);
                anim.SetBool("DoorMode", false);
                anim.SetBool("Laser", false);
                anim.SetBool("Sitting", false);

                break;
            case PlayerStates.LaserIdle:
                SwitchRotationType(RotationTypes.lookAtCamera, Camera.main.transform);
                if (instant == true)
                    anim.Play("LaserIdle", 0, 0);
                anim.SetBool("DoorMode", false);
                anim.SetBool("Laser", true);
                anim.SetBool("Sitting", false);
                break;
            case PlayerStates.Sitting:
                if (currentWaypoint.globals.myButton != null && currentWaypoint.globals.myButton.buttonCheckpoint != null
                    && currentWaypoint.globals.myButton.player == playerNumber)
                {
                    if (currentWaypoint.globals.myButton.buttonCheckpoint.currentState != GroundButton.ButtonStates.inactive)
                    {
                        transferRotation = false;
                        SwitchRotationType(RotationTypes.lookAtTarget, currentWaypoint.globals.myButton.buttonCheckpoint.rune.runeTarget);
                    }
                }
                if (transferRotation == true)
                    SwitchRotationType(RotationTypes.lookAtCamera, Camera.main.transform);
                if (instant == true)
                    anim.Play("Sitting_Idle", 0, 0);
                anim.SetBool("DoorMode", false);
                anim.SetBool("Laser", false);
                anim.SetBool("Sitting", true);
                break;
            // This case reads myButton.buttonDoor without a null check, so callers use it only on
            // a tile with a door button, as Update does.
            case PlayerStates.AtDoor_InGame:
                SwitchRotationType(RotationTypes.lookAtTarget, currentWaypoint.globals.myButton.buttonDoor.innerLine.transform);
                playerState = PlayerStates.AtDoor_InGame;
                if (instant == true)
                    anim.Play("DoorUnlockIdle", 0, 1.0f);
                anim.SetBool("DoorMode", true);
                anim.SetBool("Laser", false);
                anim.SetBool("Sitting", false);
                break;
        }
    }
    /// <summary>
    /// Rebuilds the player for the current checkpoint. It places the player on the first waypoint
    /// whose playerSpecificTile equals playerNumber, claims that tile, re-anchors Master and zeros
    /// the walker's local offset. It then resets the animator, lists, flags and speed. If no
    /// waypoint matches, currentWaypoint keeps its previous value.
    /// </summary>
    public void ResetPlayer()
    {
        boost = "Boost";
        boostAction = "BoostAction";
        myBooster = new List<Player>();
        thePath = new List<Waypoint>();
        moveComplete = true;
        leversTriggered = new List<Lever>();
        sledsTriggered = new List<MoveableSled>();
        canControl = true;
        foreach (Waypoint checkWaypoint in CheckpointManager.Instance.CurrentCheckpoint.waypoints)
        {
            if (checkWaypoint.globals.playerSpecificTile == playerNumber)
            {
                currentWaypoint = checkWaypoint;
                break;
            }
        }
        // Marks the spawn tile as occupied by this player so others treat it as taken.
        currentWaypoint.globals.PlayerUsing = playerNumber;
        Master = currentWaypoint;
        playerMovement.localPosition = new Vector3(0, 0, 0);
        moveFinishedSetOnce = true;
        moveStartedSetOnce = true;
        // Example: a waypoint with a yaw of 180 gives the walker a yaw of 90.
        playerMovement.rotation = Quaternion.Euler(currentWaypoint.transform.rotation.eulerAngles - new Vector3(0, 90, 0));
        hasMoved = false;
        playerState = PlayerStates.Sitting;
        // Playing a holding state and then calling Rebind resets the animator before the entry
        // parameters below are set.
        anim.Play("Wait_For_Parameters");
        anim.Rebind();
        
        // At the first checkpoint the entry clip comes from the waypoint and the walk-in is used;
        // later checkpoints skip the walk-in.
        if (GameManager.Instance.GameState == GameManager.GameStates.InGame)
        {
            anim.SetBool("Walk", false);
            if (GameManager.Instance.CurrentCheckpoint == 0)
            {
                anim.SetInteger("EntryClip", currentWaypoint.globals.animClip);
                anim.SetBool("UseWalkIn", true);
            }
            else
            {
                anim.SetInteger("EntryClip", 0);
                anim.SetBool("UseWalkIn", false);
            }
                
        }
        else if (GameManager.Instance.GameState == GameManager.GameStates.Outro)
        {
            anim.SetBool("Sitting", false);
            anim.SetInteger("Victory", playerNumber);
        }
        else if (GameManager.Instance.GameState == GameManager.GameStates.Credits)
        {
            anim.Play("Idle", 0, Random.Range(0f,1f));
            anim.SetBool("Sitting", false);
        }
        // Unlocking frees the spawn tile unless another player's remaining path runs through it.
        LockBooster(false);
        boostedMode = false;
        switchToBoostOnce = false;
        tileActionCoroutine = null;
        // Restores full speed in case a TileAction was stopped while it had scaled speed down.
        speed = PlayerManager.Instance.playerSpeed;
        SwitchMovementType(MovementTypes.normalMovement);
        playerAppearance.ResetPlayerAppearance();
    }
    /// <summary>
    /// With master null, Update skips all movement and rotation until Master is set again.
    /// </summary>
    public void StopLevel()
    {
        master = null;
        if (tileActionCoroutine != null)
        {
            StopCoroutine(tileActionCoroutine);
            tileActionCoroutine = null;
        }
    }

    /// <summary>
    /// Update follows Master, then splits on the path. When the path is empty and no tile action
    /// runs, it handles collapse bridges, moves off a shared or portal tile, or runs the arrival
    /// block once. When the path is non-empty, it runs the start block once and moves. Rotation
    /// toward lookTarget happens in both cases.
    /// </summary>
    void Update()
    {
        if (master != null && currentWaypoint != null)
        {
            // The root follows the master waypoint every frame, so a moving platform carries the
            // character.
            transform.position = master.transform.position;
            transform.rotation = master.transform.rotation * Quaternion.Inverse(offsetRot);
            if (thePath.Count == 0)
            {
                // While a tile action runs, its coroutine controls the step and the arrival logic
                // waits.
                if (tileActionCoroutine == null)
                {
                    // Standing at rest on a collapse-bridge tile collapses it and re-paths to the
                    // bridge end that CollapseBridge picked.
                    if (currentWaypoint.tileOption == Waypoint.TileType.CollapseBridge)
                    {
                        CollapseBridge();
                        PathRequest(currentWaypoint.transform.parent.GetComponent<CollapseBridge>().stopTarget, true);
                    }
                    else if (currentWaypoint.globals.PlayerUsing != playerNumber 
                        || currentWaypoint.tileOption == Waypoint.TileType.Portal)
                    {
                        // A tile held by another player, or a portal tile, cannot be a resting
                        // place. The player is routed to the nearest empty tile and takes the
                        // first step right away.
                        thePath = Pathfinder.Instance.FindPathToEmptyTile(currentWaypoint, playerNumber);
                        foreach(Waypoint waypoint in thePath)
                        {
                            waypoint.globals.playerPathUsing = playerNumber;
                        }
                        WaypointAction();
                    }
                    else if (moveFinishedSetOnce == true)
                    {
                        {
                            // This block runs once per arrival because it clears
                            // moveFinishedSetOnce; the next path start sets it again.
                            playerState = PlayerStates.Idle;
                            if (currentWaypoint.globals.myButton != null)
                            {
                                if (currentWaypoint.globals.myButton.buttonDoor != null)
                                    SwitchPlayerState(PlayerStates.AtDoor_InGame, false);
                                
                                if (currentWaypoint.globals.myButton.buttonCheckpoint != null
                                && currentWaypoint.globals.myButton.player == playerNumber)
                                {
                                    if (currentWaypoint.globals.myButton.buttonCheckpoint.currentState != GroundButton.ButtonStates.inactive)
                                    {
                                        SwitchRotationType(RotationTypes.lookAtTarget, currentWaypoint.globals.myButton.buttonCheckpoint.rune.runeTarget);
                                    }
                                }
                            }
                            // Another player is selected (0 means none), so this one closes its
                            // laser platforms and sits down, unless it is standing at a door.
                            if (PlayerManager.Instance.activePlayer != playerNumber && PlayerManager.Instance.activePlayer != 0)
                            {
                                StartCoroutine(OpenLaserPlatforms(false));
                                if (playerState != PlayerStates.AtDoor_InGame)
                                {
                                    StartCoroutine(Sitting_Into());
                                }
                            }

                            moveComplete = true;
                            anim.SetBool("Walk", false);
                            moveFinishedSetOnce = false;
                            moveStartedSetOnce = true;

                            if(GameManager.Instance.useWalkTargets == true)
                                walkTarget.SwitchState(WalkTarget.States.inactive);
                            // The last mover to stop triggers the checkpoint check. The first
                            // second after level load and door input mode are excluded.
                            PlayerManager.Instance.playersMoving--;
                            if (PlayerManager.Instance.playersMoving == 0 && Time.timeSinceLevelLoad > 1.0f 
                                && PlayerManager.Instance.inputMode != PlayerManager.InputModes.door)
                            {
                                Checkpoint nextCheckpoint = CheckpointManager.Instance.NextCheckpoint;
                                // The checkpoint is only acted on when PlayersOnCheckpoint reports
                                // all three players.
                                if (nextCheckpoint.PlayersOnCheckpoint == 3)
                                {
                                    if (nextCheckpoint.checkpointMode == Checkpoint.CheckpointModes.runes)
                                    {
                                        StartCoroutine(PlayerManager.Instance.CheckpointReachedRune());
                                    }
                                    else if (nextCheckpoint.checkpointMode == Checkpoint.CheckpointModes.exitDoor)
                                    {
                                        StartCoroutine(nextCheckpoint.transform.GetComponent<Door>().OpenDoor());
                                        //Open Door
                                    }
                                }
                                else
                                {
                                    // If not every player has reached the next checkpoint, this
                                    // arrival is saved as an undo point. Undo is enabled only once
                                    // more than one restore point exists.
                                    CheckpointManager.Instance.CurrentCheckpoint.SaveRestorePoint();
                                    leversTriggered = new List<Lever>();
                                    sledsTriggered = new List<MoveableSled>();
                                    if(CheckpointManager.Instance.CurrentCheckpoint.restorePoints.Count > 1)
                                        CameraUI.Instance.undoButton.interactable = true;
                                }
                            }
                            // Frees neighbouring path marks and parks the button on the reached
                            // tile.
                            LastWaypointActions();

                        }
                    }
                }
            }
            else if (canMoveTime < Time.time && playerState != PlayerStates.Sitting)
            {
                // Runs once per path. It counts this player into playersMoving, which the arrival
                // block later counts out, and it releases a door button this player is leaving.
                if (moveStartedSetOnce == true)
                {
                    CameraUI.Instance.undoButton.interactable = true;
                    hasMoved = true;
                    PlayerManager.Instance.playersMoving++;
                    moveComplete = false;
                    if (currentWaypoint.globals.myButton != null)
                    {
                        GroundButton myGroundButton = currentWaypoint.globals.myButton;
                        if (myGroundButton.buttonDoor != null)
                        {
                            anim.SetBool("DoorMode", false);
                            if (myGroundButton.player == 0 || myGroundButton.player == playerNumber)
                            {
                                if (myGroundButton.currentState == GroundButton.ButtonStates.active)
                                {
                                    myGroundButton.SwitchButtonState(GroundButton.ButtonStates.activeRelease);
                                }
                            }
                        }
                    }
                    // Takes the first step of the new path; MoveCharacter then carries the walker
                    // toward it.
                    WaypointAction();
                    moveStartedSetOnce = false;
                    moveFinishedSetOnce = true;
                }
                // This is reached only with a non-empty path, which MoveCharacter relies on.
                MoveCharacter();
            }
            // Each frame, a slerp with factor deltaTime*15 covers about a quarter of the remaining
            // angle at 60 fps. The camera mode uses factor 8.
            switch (rotationType)
            {
                case RotationTypes.lookAtTarget:
                    if (lookTarget != null)
                    {
                        // Turning stops within 0.25 units of the target, so LookRotation is never
                        // given a near-zero direction.
                        if (Vector3.Distance(Vector3PlayerY(lookTarget.position), playerMovement.position) > .25f)
                        {
                            targetRotation = Quaternion.LookRotation(Vector3PlayerY(lookTarget.transform.position) - playerMovement.position);

                            playerMovement.rotation = Quaternion.Slerp(playerMovement.rotation, targetRotation, Time.deltaTime * 15f);
                        }
                    }
                    break;
                case RotationTypes.lookAwayFromTarget:
                    if (lookTarget != null)
                    {
                        if (Vector3.Distance(Vector3PlayerY(lookTarget.position), playerMovement.position) > .1f)
                        {
                            targetRotation = Quaternion.LookRotation(playerMovement.position - Vector3PlayerY(lookTarget.transform.position));

                            playerMovement.rotation = Quaternion.Slerp(playerMovement.rotation, targetRotation, Time.deltaTime * 15f);

                        }
                    }
                    break;
                case RotationTypes.lookAtCamera:
                    if (lookTarget != null)
                    {
                        playerMovement.rotation = Quaternion.Slerp(playerMovement.rotation, targetRotation, Time.deltaTime * 8);
                        // The raw yaw angles are compared, so the turn ends once they differ by
                        // less than one degree.
                        if (Mathf.Abs(targetRotation.eulerAngles.y - playerMovement.eulerAngles.y) < 1)
                            lookTarget = null;
                    }
                    break;
            }
        }

    }
    /// <summary>
    /// Down moves (ladders down and BoostDown) face away from the next tile; every other move faces
    /// it.
    /// </summary>
    void GetNeededRotation()
    {
        if (thePath.Count > 0)
        {
            switch (thePath[0].moveMethod)
            {
                case PlayerStates.BoostDown:
                case PlayerStates.LadderDown2:
                case PlayerStates.LadderDown2_IntoBoosted:
                case PlayerStates.LadderDown1:
                case PlayerStates.LadderDown1_IntoBoosted:SwitchRotationType(RotationTypes.lookAwayFromTarget, thePath[0].transform); break;
                    
                default: SwitchRotationType(RotationTypes.lookAtTarget, thePath[0].transform); break;
            }
        }
    }
    /// <summary>
    /// Returns false when the step to thePath[0] is blocked. Teleports skip the geometry test.
    /// Other moves cast rays against waypointBlockMask from 0.25 above the tiles, then check any
    /// moveable on either tile. An empty path is always safe.
    /// </summary>
    bool NextTileSafe()
    {
        if (thePath.Count > 0)
        {
            if (thePath[0].moveMethod != PlayerStates.Teleport)
            {
                // Example for a step up: from y=0 to y=1, the origin is at 0.25 and directionV3.y
                // is 1. A 1-unit ray goes up, then a 1-unit horizontal ray is cast at height 1.25.
                float rayHeight = .25f;
                Vector3 origin = currentWaypoint.transform.position + new Vector3(0, rayHeight, 0);
                Vector3 target = thePath[0].transform.position + new Vector3(0, rayHeight, 0);
                float distance = Vector3.Distance(origin, target);
                Vector3 directionV3 = target - origin;

                // Height changes above 0.6 in either direction count as climbs or drops; anything
                // smaller is tested with one straight ray.
                if (directionV3.y > 0.6f)
                {
                    // Moving Up
                    if (Physics.Raycast(origin, new Vector3(0, directionV3.y, 0), directionV3.y, Pathfinder.Instance.waypointBlockMask))
                    {
                        return false;
                    }
                    else
                    {
                        origin += new Vector3(0, directionV3.y, 0);
                        if (Physics.Raycast(origin, new Vector3(directionV3.x, 0, directionV3.z), 1, Pathfinder.Instance.waypointBlockMask))
                        {
                            return false;
                        }
                    }
                }
                else if (directionV3.y < -0.6f)
                {
                    // Moving Down
                    if (Physics.Raycast(origin, new Vector3(directionV3.x, 0, directionV3.z), 1, Pathfinder.Instance.waypointBlockMask))
                    {
                        return false;
                    }
                    else
                    {
                        // For a drop, directionV3.y is negative, so this ray points up from the
                        // target tile over the height of the drop.
                        if (Physics.Raycast(target, new Vector3(0, -directionV3.y, 0), -directionV3.y, Pathfinder.Instance.waypointBlockMask))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // For a level step, the ray runs along the whole distance between the two tile
                    // centres.
                    if (Physics.Raycast(origin, directionV3, distance, Pathfinder.Instance.waypointBlockMask))
                    {
                        return false;
                    }
                }
            }

            // When the step crosses between different moveables, or onto one from fixed ground,
            // each moveable involved must report SafeToMove. Two tiles on the same moveable need
            // no check.
            if (thePath[0].globals.myMoveable != null)
            {
                if (currentWaypoint.globals.myMoveable != null)
                {
                    if (thePath[0].globals.myMoveable != currentWaypoint.globals.myMoveable)
                    {
                        if (thePath[0].globals.myMoveable.SafeToMove == false 
                            || currentWaypoint.globals.myMoveable.SafeToMove == false)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (thePath[0].globals.myMoveable.SafeToMove == false)
                    {
                        return false;
                    }
                }
            }
            // This block mirrors the one above from the current tile's side. Its new case is
            // leaving a moveable for a fixed tile, which requires that moveable to be SafeToMove.
            if (currentWaypoint.globals.myMoveable != null)
            {
                if (thePath[0].globals.myMoveable != null)
                {
                    if (thePath[0].globals.myMoveable != currentWaypoint.globals.myMoveable)
                    {
                        if (thePath[0].globals.myMoveable.SafeToMove == false 
                            || currentWaypoint.globals.myMoveable.SafeToMove == false)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (currentWaypoint.globals.myMoveable.SafeToMove == false)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Compares the actual offset from the current tile to thePath[0] with the expected offset
    /// stored in thePath[0].nextTilePosition. It returns false when any axis differs by more than
    /// 0.25, and true on an empty path.
    /// </summary>
    bool CheckPathDistance()
    {
        float tolerance = .25f;
        if (thePath.Count > 0)
        {
            Vector3 directionV3 = thePath[0].transform.position - currentWaypoint.transform.position;
            Vector3 nextDirection = thePath[0].nextTilePosition;
            // Example: a stored offset of (1,0,0) and an actual offset of (1,0,0.4) fail on z.
            if (Mathf.Abs(directionV3.x - nextDirection.x) > tolerance
                || Mathf.Abs(directionV3.y - nextDirection.y) > tolerance
                || Mathf.Abs(directionV3.z - nextDirection.z) > tolerance)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Advances one step: the head of thePath becomes currentWaypoint. WaypointAction requires a
    /// non-empty path. It then checks the next step, re-anchors Master, starts the walk or
    /// TileAction toward the new head, moves the player between moveables, and claims or shares the
    /// next tile.
    /// </summary>
    void WaypointAction()
    {
        previousWaypoint = currentWaypoint;
        // Tile bookkeeping for the tile being left is skipped when the path begins with the tile
        // the player already stands on.
        if (previousWaypoint != thePath[0])
        {
            // The tile keeps its path mark only if this path still returns to it.
            if (!thePath.Contains(previousWaypoint))
            {
                previousWaypoint.globals.playerPathUsing = 0;
            }
            if (previousWaypoint.globals.PlayerUsing == playerNumber)
            {
                previousWaypoint.globals.PlayerUsing = 0;                
            }
            if (previousWaypoint.globals.myButton != null)
            {
                GroundButton myGroundButton = previousWaypoint.globals.myButton;
                if (myGroundButton.player == 0 || myGroundButton.player == playerNumber)
                {
                    if (myGroundButton.currentState == GroundButton.ButtonStates.active)
                    {
                        myGroundButton.SwitchButtonState(GroundButton.ButtonStates.activeRelease);
                    }
                }
                if (myGroundButton.buttonDoor != null)
                {
                    anim.SetBool("DoorMode", false);
                }
            }
            if (previousWaypoint.tileOption == Waypoint.TileType.Portal)
            {
                playerAppearance.ToggleFakeLighting(false);
            }
        }
        // The reached tile is popped, so thePath[0] becomes the following step.
        currentWaypoint = thePath[0];
        thePath.Remove(thePath[0]);
        // An unsafe or shifted next step truncates the path. With no tile action running it is
        // emptied, otherwise one tile is kept.
        if (NextTileSafe() == false || CheckPathDistance() == false)
        {
            StopCurrentMove(true, true);
        }
        // When the path is now empty, nextWaypoint keeps its earlier value, and that earlier value
        // is what the button and portal checks below read.
        if (thePath.Count > 0)
        {
            nextWaypoint = thePath[0];

        }

        Waypoint.TileType tileUponComplete = currentWaypoint.tileOption;
        // Re-anchors the root on the reached tile while the walker keeps its world pose.
        Master = currentWaypoint;

        GetNeededRotation();
        if (thePath.Count > 0)
        {
            if (tileUponComplete == Waypoint.TileType.CollapseBridge)
            {
                CollapseBridge();
            }
            // A plain walk resets movement to normal at full speed. Every other moveMethod runs as
            // a TileAction, whose handle blocks MoveCharacter from stepping on its own.
            if (nextWaypoint.moveMethod == PlayerStates.Walking)
            {
                playerState = PlayerStates.Walking;
                SwitchMovementType(MovementTypes.normalMovement);
                speed = PlayerManager.Instance.playerSpeed;
                anim.SetBool("Walk", true);
            }
            else
            {
                tileActionCoroutine = TileAction(nextWaypoint.moveMethod);
                StartCoroutine(tileActionCoroutine);
            }
        }

        // Player counts on moveables are updated only when the moveable changes: leaving one,
        // entering one, or switching between two.
        if (previousWaypoint.globals.myMoveable != null)
        {
            if (currentWaypoint.globals.myMoveable == null)
            {
                previousWaypoint.globals.myMoveable.RemovePlayer(playerNumber, false);
            }
            else if (currentWaypoint.globals.myMoveable != previousWaypoint.globals.myMoveable)
            {
                previousWaypoint.globals.myMoveable.RemovePlayer(playerNumber, false);
                currentWaypoint.globals.myMoveable.AddPlayer(playerNumber, false);
            }
        }
        else if (currentWaypoint.globals.myMoveable != null)
        {
            currentWaypoint.globals.myMoveable.AddPlayer(playerNumber, false);
        }
        // The next tile's button is pressed only if it is unowned or owned by this player, is not
        // inactive, and this player holds the tile.
        if (nextWaypoint.globals.myButton != null)
        {
            GroundButton myGroundButton = nextWaypoint.globals.myButton;
            if (myGroundButton.player == 0 || myGroundButton.player == playerNumber)
            {
                if (myGroundButton.currentState != GroundButton.ButtonStates.inactive 
                    && nextWaypoint.globals.PlayerUsing == playerNumber)
                {
                    myGroundButton.SwitchButtonState(GroundButton.ButtonStates.active);
                }
            }
        }
        if (nextWaypoint.tileOption == Waypoint.TileType.Portal)
        {
            playerAppearance.ToggleFakeLighting(true);
        }
        // collides with other player
        if (thePath.Count > 0)
        {
            // A free next tile is claimed. An occupied one makes its occupant a booster for this
            // player, and each occupant is added once.
            if (nextWaypoint.globals.PlayerUsing == 0)
            {
                nextWaypoint.globals.PlayerUsing = playerNumber;
            }
            else
            {
                // PlayerManager.player is indexed directly by player number.
                Player collidedPlayer = PlayerManager.Instance.player[nextWaypoint.globals.PlayerUsing];
                if (myBooster.Contains(collidedPlayer) == false && collidedPlayer != this)
                {
                    myBooster.Add(collidedPlayer);
                }
            }
        }
    }
    /// <summary>
    /// On arrival, every neighbouring option tile loses its path mark. Neighbours held by another
    /// player are marked unwalkable.
    /// </summary>
    void LastWaypointActions()
    {
        foreach (Waypoint myWaypoint in currentWaypoint.globals.waypointOptions)
        {
            myWaypoint.globals.playerPathUsing = 0;
            // A tile with PlayerUsing 0 keeps its walkable flag.
            if (myWaypoint.globals.PlayerUsing != playerNumber && myWaypoint.globals.PlayerUsing != 0)
                myWaypoint.globals.walkable = false;
        }
        // The button snaps to the reached tile.
        button.transform.position = currentWaypoint.transform.position;
        button.transform.rotation = currentWaypoint.transform.rotation;
    }
    /// <summary>
    /// Blocks control for the given number of seconds, then restores it.
    /// </summary>
    IEnumerator PauseCanControl(float theTime)
    {
        canControl = false;
        yield return new WaitForSeconds(theTime);
        canControl = true;
    }
    /// <summary>
    /// Takes a tap marker from the pool and attaches it to the given transform.
    /// </summary>
    void CreateTarget(Transform followObject)
    {
        GameObject tapTarget = CameraUI.Instance.tapTargetPool.GetPooledObject();
        tapTarget.SetActive(true);
        tapTarget.GetComponent<UIFollowObject>().FollowObject = followObject;
    }
    /// <summary>
    /// Re-plans toward targetWaypoint. A player already moving keeps heading to thePath[0] and
    /// plans from there; a resting player plans from currentWaypoint. Only a path ending exactly at
    /// the target counts as a move and plays the tap sound. An empty result plays the Nope
    /// reaction. Every tile of the final path is then marked with this player's number.
    /// </summary>
    public void PathRequest(Waypoint targetWaypoint, bool updateTarget)
    {
        if (thePath.Count > 0)
        {
            // Example: for the path [A,B,C], B and C lose their marks, A keeps its mark, and a new
            // path is found from A.
            Waypoint startWaypoint = thePath[0];
            for (int i = thePath.Count - 1; i >= 0; i--)
            {
                if (i > 0)
                {
                    thePath[i].globals.playerPathUsing = 0;
                }
                thePath.Remove(thePath[i]);
            }
            thePath = Pathfinder.Instance.FindPath(startWaypoint, targetWaypoint, playerNumber);
            // If no route exists from the tile in progress, the player still finishes the step to
            // it.
            if (thePath.Count == 0)
            {
                thePath.Add(startWaypoint);
            }
        }
        else
        {
            thePath = Pathfinder.Instance.FindPath(currentWaypoint, targetWaypoint, playerNumber);
        }
        if (thePath.Count > 0)
        {
            // A partial path that ends elsewhere is kept, but it neither counts a move nor locks
            // the walk target.
            if (thePath[thePath.Count - 1] == targetWaypoint)
            {
                CheckpointManager.Instance.NextCheckpoint.IncrementMoveCounter();
                if (updateTarget == true)
                {
                    if (GameManager.Instance.useWalkTargets == true)
                    {
                        walkTarget.SwitchState(WalkTarget.States.targetLocked);
                        walkTarget.FollowWaypoint = targetWaypoint;
                    }
                }
                AudioManager.Instance.PlaySoundEffect ("event:/SFX/InGame/Tap");
            }
        }
        else
        {
            Nope();
            if (updateTarget == true)
            {
                if (GameManager.Instance.useWalkTargets == true && walkTarget.gameObject.activeInHierarchy == true)
                    walkTarget.SwitchState(WalkTarget.States.inactive);
            }
        }
        foreach (Waypoint waypoint in thePath)
        {
            waypoint.globals.playerPathUsing = playerNumber;
        }
    }
    /// <summary>
    /// Truncates the path from its end. Normally the tile in progress is kept. An immediate stop
    /// with no tile action running empties the path, so the walker halts where it stands.
    /// </summary>
    public void StopCurrentMove(bool immediate, bool attemptAltPath = false)
    {
        int pathCount = thePath.Count;
        int keepCount = 1;
        if (immediate == true && tileActionCoroutine == null)
            keepCount = 0;
        // For example with four tiles and keepCount 1, indices 3 down to 1 are removed and
        // thePath[0] remains.
        if (pathCount > 0 && pathCount > keepCount)
        {
            for (int i = pathCount - 1; i >= keepCount; i--)
            {
                Waypoint theWaypoint = thePath[i];
                theWaypoint.globals.playerPathUsing = 0;
                thePath.Remove(theWaypoint);
            }
        }
        if (GameManager.Instance.useWalkTargets == true && thePath.Count <= 1)
            walkTarget.SwitchState(WalkTarget.States.inactive);
    }
    /// <summary>
    /// Sits this player down unless it is already sitting, boosting or in laser idle. It faces the
    /// rune or the camera, picks LaserIdle on laser bridges and Sitting elsewhere (unless boosted),
    /// truncates any move in progress and waits for it, then plays the sit animation.
    /// </summary>
    public IEnumerator Sitting_Into()
    {
        if (playerState != PlayerStates.Sitting && playerState != PlayerStates.LaserIdle 
            && playerState != PlayerStates.Sitting_Boosting)
        {
            if (GameManager.Instance.useWalkTargets == true)
                walkTarget.SwitchState(WalkTarget.States.inactive);
            bool transferRotation = true;
            if (currentWaypoint.globals.myButton != null && currentWaypoint.globals.myButton.buttonCheckpoint != null
                    && currentWaypoint.globals.myButton.player == playerNumber && currentWaypoint.globals.myButton.buttonCheckpoint.currentState != GroundButton.ButtonStates.inactive)
            {
                {
                    {
                        transferRotation = false;
                        SwitchRotationType(RotationTypes.lookAtTarget, currentWaypoint.globals.myButton.buttonCheckpoint.rune.runeTarget);
                    }
                }
            }
            if (transferRotation == true)
                SwitchRotationType(RotationTypes.lookAtCamera, Camera.main.transform);
            Waypoint myWaypoint = currentWaypoint;
            // The tile is made unwalkable while the player settles. The check at the end makes it
            // walkable again if the player still holds it.
            if (boostedMode == false)
            {
                myWaypoint.globals.walkable = false;
                if (currentWaypoint.tileOption == Waypoint.TileType.LaserBridge)

                {
                    playerState = PlayerStates.LaserIdle;
                }

                else
                {
                    playerState = PlayerStates.Sitting;
                }
            }
            // An unfinished move keeps the step in progress, and the 0.2 s wait lets it continue
            // before the sit flag is set.
            if (moveComplete == false)
            {
                StopCurrentMove(false, false);
                yield return new WaitForSeconds(.2f);
            }
            // No sit animation on laser bridges, or while this player is the active one.
            if (currentWaypoint.tileOption != Waypoint.TileType.LaserBridge 
                && PlayerManager.Instance.activePlayer != playerNumber)
            {
                anim.SetBool("Sitting", true);
            }

            if (boostedMode == false && myWaypoint.globals.walkable == false 
                && myWaypoint.globals.PlayerUsing == playerNumber)
                myWaypoint.globals.walkable = true;
        }
    }
    /// <summary>
    /// Clears the sit and laser flags. After 0.15 s the player becomes Idle, but only if it is
    /// still the active player.
    /// </summary>
    public IEnumerator Sitting_OutOf()
    {
        anim.SetBool("Sitting", false);
        anim.SetBool("Laser", false);
        yield return new WaitForSeconds(.15f);
        if (PlayerManager.Instance.activePlayer == playerNumber)
        {
            playerState = PlayerStates.Idle;
        }
    }
    /// <summary>
    /// Opens or closes this player's laser platforms at the next checkpoint one after another, 0.1
    /// s apart. A sound plays only when a platform actually changes state and more than 2 s have
    /// passed since level load.
    /// </summary>
    public IEnumerator OpenLaserPlatforms(bool open)
    {
        Checkpoint nextCP = CheckpointManager.Instance.NextCheckpoint;
        if (nextCP != null)
        {
            for (int i = 0; i < nextCP.laserPlatforms.Count; i++)
            {
                LaserPlatform platform = nextCP.laserPlatforms[i];
                if (platform.globals.playerSpecificTile == playerNumber)
                {
                    yield return new WaitForSeconds(.1f);
                    if (Time.timeSinceLevelLoad > 2)
                    {
                        if (platform.activated == false && open == true)
                        {
                            // Pitch grows with the list index; the third platform (index 2) plays
                            // at 0.4.
                            AudioManager.Instance.PlaySoundEffect(LaserOpenSound, "Pitch", i * .2f);
                        }
                        if (platform.activated == true && open == false)
                        {
                            AudioManager.Instance.PlaySoundEffect(LaserCloseSound, "Pitch", i * .2f);
                        }
                    }
                    platform.ActivateTile(open);
                    // A player standing on a platform that closes switches to the laser animation,
                    // and leaves it when the platform opens.
                    if (currentWaypoint == platform)
                    {
                        if (open == true)
                        {
                            anim.SetBool("Laser", false);

                        }
                        else
                        {
                            anim.SetBool("Laser", true);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The offset-free overload zeros desiredOffset. The Transform overload leaves desiredOffset as
    /// it was and stores only desiredTransform.
    /// </summary>
    void SwitchMovementType(MovementTypes target)
    {
        movementType = target;
        desiredOffset = new Vector3(0, 0, 0);
    }
    void SwitchMovementType(MovementTypes target, Vector3 offset)
    {
        movementType = target;
        desiredOffset = offset;
    }
    void SwitchMovementType(MovementTypes target, Transform targetTransform)
    {
        movementType = target;
        desiredTransform = targetTransform;
    }
    /// <summary>
    /// Moves the walker one frame's distance according to movementType. It is called by Update only
    /// while thePath is non-empty.
    /// </summary>
    void MoveCharacter()
    {
        button.transform.position = shadowJoint.position;
        button.transform.rotation = currentWaypoint.transform.rotation;
        // Example: at a speed of 3.5 and 60 fps, the walker covers about 0.058 units per frame.
        float moveSpeed = speed * Time.deltaTime;
        switch (movementType)
        {
            case MovementTypes.normalMovement:
                {
                    playerMovement.position = Vector3.MoveTowards(playerMovement.position,
                        thePath[0].transform.position, moveSpeed);
                    float distanceFromTarget = Vector3.Distance(playerMovement.position, thePath[0].transform.position);
                    // Master switches half a unit before arrival, so the root is already on the
                    // next tile while the walker finishes the approach.
                    if (distanceFromTarget < .5f && Master != thePath[0])
                    {
                        Master = thePath[0];
                    }
                    // Within 0.045 units the next step is taken, unless a tile action owns
                    // stepping.
                    if (distanceFromTarget < .045f)
                    {
                        if (thePath.Count > 0 && tileActionCoroutine == null)
                            WaypointAction(); 
                    }
                }
                break;
            case MovementTypes.stopAtCurrentTile:
                {
                    // Holds the walker at the current tile plus desiredOffset.
                    Vector3 targetPosition = currentWaypoint.transform.position + desiredOffset;
                    if (playerMovement.position != targetPosition)
                        playerMovement.position = Vector3.MoveTowards(playerMovement.position,
                            targetPosition, moveSpeed);
                }
                break;
            case MovementTypes.stopAtNextTile:
                {
                    // Approaches the next tile plus desiredOffset. The Master switch uses the
                    // distance to the bare tile position.
                    Vector3 targetPosition = nextWaypoint.transform.position + desiredOffset;
                    if (playerMovement.position != targetPosition)
                    {
                        playerMovement.position = Vector3.MoveTowards(playerMovement.position,
                            targetPosition, moveSpeed);
                    }
                    float distanceFromTarget = Vector3.Distance(playerMovement.position,
                        nextWaypoint.transform.position);
                    if (distanceFromTarget < .5f && Master != nextWaypoint)
                    {
                        Master = nextWaypoint;
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Runs one special move toward thePath[0], which equals nextWaypoint when it starts. It sets
    /// the animator's height and boost flags and runs the branch for option on timers and animation
    /// progress. Most branches finish by clearing the handle and calling WaypointAction, which may
    /// start the next TileAction.
    /// </summary>
    public IEnumerator TileAction(PlayerStates option)
    {
        // The handle this action was started under; a next step's action replaces it.
        IEnumerator myCoroutine = tileActionCoroutine;
        if (playerState == PlayerStates.AtDoor_InGame)
        {
            anim.SetBool("DoorMode", false);
        }
        playerState = option;
        // The height is the rounded vertical difference between the tiles; a step up of 2.0 gives
        // 2 and a drop of 0.9 gives -1.
        int height = Mathf.RoundToInt(thePath[0].transform.position.y - currentWaypoint.transform.position.y);
        anim.SetInteger("Height", height);
        anim.SetBool("FromBoosted", boostedMode);
        
        //LEVER LOGIC ----------------------------------------------
        if (thePath[0].globals.PlayerUsing != 0)
        {
            // Landing on a tile held by someone, or on an unpulled lever, uses the boosted
            // landing. A lever is claimed and recorded for undo.
            anim.SetBool("IntoBoosted", true);
        }
        else if (thePath[0].tileOption == Waypoint.TileType.Lever && thePath[0].activated == false)
        {
            anim.SetBool("IntoBoosted", true);

            thePath[0].globals.PlayerUsing = playerNumber;
            leversTriggered.Add(thePath[0].GetComponent<Lever>());
        }
        else
        {
            anim.SetBool("IntoBoosted", false);
        }


        // JumpToNext holds in place for 0.15 s, then moves toward the next tile at half speed in
        // boost mode until 70% of the clip has played.
        if (option == PlayerStates.JumpToNext)
        {
            SwitchMovementType(MovementTypes.stopAtCurrentTile);
            yield return new WaitForSeconds(.15f);

            SwitchMovementType(MovementTypes.stopAtNextTile);
            anim.SetBool("UseBoost", true);
            boostedMode = true;

            speed = PlayerManager.Instance.playerSpeed * .5f;
            yield return new WaitForSeconds(.25f);
            yield return StartCoroutine(WaitForAnimation(.7f));
            anim.SetBool("UseBoost", false);
            anim.SetInteger(boostAction, 0);

            // Every climbing branch ends with this lever pull when it lands on an unpulled lever,
            // which leaves boosted mode.
            if (thePath[0].tileOption == Waypoint.TileType.Lever && thePath[0].activated == false)
            {
                anim.SetBool("IntoBoosted", false);
                anim.SetBool("FromBoosted", false);
                anim.SetBool("Lever", true);
                yield return new WaitForSeconds(.3f);
                yield return StartCoroutine(WaitForAnimation(.9f));
                boostedMode = false;
                anim.SetBool("Lever", false);
            }
            // The handle is cleared before stepping so WaypointAction can store a fresh handle for
            // the next move.
            tileActionCoroutine = null;
            if (thePath.Count > 0)
                WaypointAction();

        }
        else if (option == PlayerStates.HopUp)
        {
            // HopUp approaches at 27% speed. Once 30% of the clip has played, the player on the
            // next tile (if any) starts its Boosting animation.
            SwitchMovementType(MovementTypes.stopAtNextTile);
            boostedMode = true;

            anim.SetBool("Walk", false);

            speed = PlayerManager.Instance.playerSpeed * .27f;
            yield return new WaitForSeconds(.2f);
            yield return StartCoroutine(WaitForAnimation(.3f));

            if (nextWaypoint.globals.PlayerUsing != 0 && nextWaypoint.globals.PlayerUsing != playerNumber)
            {
                PlayerManager.Instance.player[nextWaypoint.globals.PlayerUsing].anim.SetBool("Boosting", true);
            }

            yield return StartCoroutine(WaitForAnimation(.9f));

            if (thePath[0].tileOption == Waypoint.TileType.Lever && thePath[0].activated == false)
            {
                anim.SetBool("IntoBoosted", false);
                anim.SetBool("FromBoosted", false);
                anim.SetBool("Lever", true);
                yield return new WaitForSeconds(.3f);
                yield return StartCoroutine(WaitForAnimation(.9f));
                boostedMode = false;
                anim.SetBool("Lever", false);
            }
            tileActionCoroutine = null;
            if (thePath.Count > 0)
                WaypointAction();
        }
        else if (option == PlayerStates.HopOver)
        {
            // HopOver switches Master after 0.3 s and keeps walking only if more tiles follow.
            // Landing on a sled records the sled and faces its look target.
            SwitchMovementType(MovementTypes.stopAtNextTile);
            anim.SetBool("Hop", true);

            speed = PlayerManager.Instance.playerSpeed * .4f;
            yield return new WaitForSeconds(.3f);

            Master = nextWaypoint;
            if (thePath.Count > 1)
                anim.SetBool("Walk", true);
            else
                anim.SetBool("Walk", false);
            yield return StartCoroutine(WaitForAnimation(.9f));

            speed = PlayerManager.Instance.playerSpeed;

            anim.SetBool("Hop", false);

            if (nextWaypoint.tileOption == Waypoint.TileType.Sled)
            {
                MoveableSled triggerSled = nextWaypoint.globals.myMoveable.GetComponent<MoveableSled>();
                sledsTriggered.Add(triggerSled);

                SwitchRotationType(RotationTypes.lookAtTarget, triggerSled.lookTarget);
            }
            yield return new WaitForSeconds(.08f);
            tileActionCoroutine = null;
            if (thePath.Count > 0)
                WaypointAction();

        }
        else if (option == PlayerStates.LadderUp1 || option == PlayerStates.LadderUp1_IntoBoosted 
            || option == PlayerStates.LadderUp2 || option == PlayerStates.LadderUp2_IntoBoosted 
            || option == PlayerStates.LadderDown1 || option == PlayerStates.LadderDown1_IntoBoosted 
            || option == PlayerStates.LadderDown2 || option == PlayerStates.LadderDown2_IntoBoosted)
        {

            // Ladders first hold at the current tile for 0.6 s; the non-_IntoBoosted variants end
            // unboosted.
            SwitchMovementType(MovementTypes.stopAtCurrentTile);
            anim.SetBool("Walk", false);
            anim.SetBool("UseLadder", true);
            if (option == PlayerStates.LadderUp1 || option == PlayerStates.LadderDown1 
                || option == PlayerStates.LadderUp2 || option == PlayerStates.LadderDown2)
            {
                boostedMode = false;
            }
            else
            {
                boostedMode = true;
            }

            yield return new WaitForSeconds(.6f);
            // The offset is a unit vector from the next tile back toward the current one, lowered
            // by height. Example: from (0,0,0) to (1,2,0), the offset is (-1,-2,0), so the target
            // is (0,0,0). The character stays put during the climb and is snapped onto the next
            // tile at the end.
            Vector3 desiredOffset = Quaternion.LookRotation(currentWaypoint.transform.position 
                - new Vector3(nextWaypoint.transform.position.x, currentWaypoint.transform.position.y, 
                    nextWaypoint.transform.position.z)) * Vector3.forward;
            desiredOffset.y = -height;
            SwitchMovementType(MovementTypes.stopAtNextTile, desiredOffset);
            // The tile being left is released early, part-way through the climb.
            if (currentWaypoint.globals.PlayerUsing == playerNumber)
            {
                currentWaypoint.globals.PlayerUsing = 0;
                currentWaypoint.globals.walkable = true;
                currentWaypoint.globals.playerPathUsing = 0;
            }
            yield return StartCoroutine(WaitForAnimation(.4f));

            Master = nextWaypoint;

            yield return StartCoroutine(WaitForAnimation(1));

            anim.SetBool("UseLadder", false);
            // The walker is snapped exactly onto the next tile, and movement stops until the next
            // step.
            playerMovement.position = nextWaypoint.transform.position;
            SwitchMovementType(MovementTypes.noMovement);

            yield return new WaitForSeconds(.01f);

            if (thePath[0].tileOption == Waypoint.TileType.Lever && thePath[0].activated == false)
            {
                anim.SetBool("IntoBoosted", false);
                anim.SetBool("FromBoosted", false);
                anim.SetBool("Lever", true);
                yield return new WaitForSeconds(.3f);
                yield return StartCoroutine(WaitForAnimation(.9f));
                boostedMode = false;
                anim.SetBool("Lever", false);
            }
            tileActionCoroutine = null;
            if (thePath.Count > 0)
                WaypointAction();


        }
        else if (option == PlayerStates.BoostUp || option == PlayerStates.BoostUp_IntoBoosted 
            || option == PlayerStates.BoostDown)
        {
            // BoostUp ends unboosted and BoostUp_IntoBoosted ends boosted. BoostDown waits 1 s
            // when already boosted. Otherwise it becomes boosted and signals the next tile's
            // holder to play Boosting.
            anim.SetBool("UseBoost", true);
            SwitchMovementType(MovementTypes.stopAtCurrentTile);
            
            // boosting UP HERE
            if (option == PlayerStates.BoostUp)
            {
                boostedMode = false;
                yield return new WaitForSeconds(.4f);
            }
            else if (option == PlayerStates.BoostUp_IntoBoosted)
            {
                boostedMode = true;
                yield return new WaitForSeconds(.4f);
            }
            else
            {
                if (boostedMode == true)
                {
                    anim.SetBool("Walk", false);
                    yield return new WaitForSeconds(1);
                }
                else
                {
                    boostedMode = true;
                    anim.SetBool("Walk", false);
                    yield return new WaitForSeconds(.25f);
                    yield return StartCoroutine(WaitForAnimation(.45f));
                    // This indexes the player array by the next tile's holder.
                    PlayerManager.Instance.player[nextWaypoint.globals.PlayerUsing].anim.SetBool("Boosting", true);
                }
            }

            // The same back-and-down offset as the ladders keeps the walker in place while the
            // animation climbs.
            Vector3 desiredOffset = Quaternion.LookRotation(currentWaypoint.transform.position 
                - new Vector3(nextWaypoint.transform.position.x, currentWaypoint.transform.position.y, 
                    nextWaypoint.transform.position.z)) * Vector3.forward;
            desiredOffset.y = -height;


            SwitchMovementType(MovementTypes.stopAtNextTile, desiredOffset);
            yield return StartCoroutine(WaitForAnimation(.4f));

            Master = nextWaypoint;
            yield return StartCoroutine(WaitForAnimation(1));

            anim.SetBool("UseBoost", false);
            playerMovement.position = nextWaypoint.transform.position;
            SwitchMovementType(MovementTypes.noMovement);

            yield return new WaitForSeconds(.01f);

            if (thePath[0].tileOption == Waypoint.TileType.Lever && thePath[0].activated == false)
            {
                anim.SetBool("IntoBoosted", false);
                anim.SetBool("FromBoosted", false);
                anim.SetBool("Lever", true);
                yield return new WaitForSeconds(.3f);
                yield return StartCoroutine(WaitForAnimation(.9f));
                boostedMode = false;
                anim.SetBool("Lever", false);
            }
            tileActionCoroutine = null;
            if (thePath.Count > 0)
                WaypointAction();


        }
        else if (option == PlayerStates.Teleport)
        {
            // A teleport needs at least two path entries: it faces from thePath[0] toward
            // thePath[1] and appears on thePath[0] at once. With no yield before it, the step runs
            // inside the StartCoroutine call in WaypointAction.
            SwitchRotationType(RotationTypes.lookAtTarget, thePath[1].transform);
            Quaternion rotation = Quaternion.LookRotation(thePath[1].transform.position 
                - thePath[0].transform.position);
            playerMovement.rotation = rotation;
            playerMovement.position = thePath[0].transform.position;
            tileActionCoroutine = null;
            if (thePath.Count > 0)
                WaypointAction();

        }
        else if (option == PlayerStates.HopDown)
        {
            // HopDown keeps normal movement at 60% speed for 0.3 s and then resumes walking. It
            // does not step itself; MoveCharacter steps once the handle is cleared below.
            anim.SetBool("UseBoost", true);
            SwitchMovementType(MovementTypes.normalMovement);
            boostedMode = false;
            speed = PlayerManager.Instance.playerSpeed * .6f;
            yield return new WaitForSeconds(.3f);
            speed = PlayerManager.Instance.playerSpeed;
            anim.SetBool("UseBoost", false);
            anim.SetBool("Walk", true);
        }

        // Only this action's own handle is cleared, so one started for the next step keeps running
        // under its handle.
        if (tileActionCoroutine == myCoroutine)
            tileActionCoroutine = null;
    }
    /// <summary>
    /// Waits at least one frame, then until the base layer's normalized time reaches the given
    /// fraction. For example, 0.9 waits until the current clip is 90% through its first play.
    /// </summary>
    IEnumerator WaitForAnimation(float percentComplete)
    {
        AnimatorStateInfo animInfo;
        do
        {
            yield return null;
            animInfo = anim.GetCurrentAnimatorStateInfo(0);
        } while (animInfo.normalizedTime < percentComplete);
    }
    /// <summary>
    /// Only the first booster is driven. Releasing it returns it to Sitting and removes it from the
    /// list, so the next release acts on the following one.
    /// </summary>
    public void UseBooster(bool use)
    {
        if (myBooster.Count > 0)
        {
            if (use == true)
            {
                myBooster[0].anim.SetBool("Boosting", true);
                myBooster[0].playerState = PlayerStates.Sitting_Boosting;
            }
            else
            {
                myBooster[0].anim.SetBool("Boosting", false);
                myBooster[0].playerState = PlayerStates.Sitting;
                myBooster.Remove(myBooster[0]);
            }
        }
    }
    /// <summary>
    /// Locking makes the current tile unwalkable. Unlocking makes it walkable and clears its path
    /// mark, unless the marking player's path still passes through the tile at index 1 or later.
    /// </summary>
    public void LockBooster(bool locked)
    {
        if (locked == true)
        {
            currentWaypoint.globals.walkable = false;
        }
        else
        {
            bool unlockValid = true;
            if (currentWaypoint.globals.playerPathUsing != 0)
            {
                Player pathOwner = PlayerManager.Instance.player[currentWaypoint.globals.playerPathUsing];

                if (pathOwner.thePath.Count > 1)
                {
                    // thePath[0] of that player is not checked.
                    for (int i = 1; i < pathOwner.thePath.Count; i++)
                    {
                        if (currentWaypoint == pathOwner.thePath[i])
                        {
                            unlockValid = false;
                            break;
                        }
                    }
                }
            }
            if (unlockValid == true)
            {
                currentWaypoint.globals.walkable = true;
                currentWaypoint.globals.playerPathUsing = 0;
            }
        }
    }
    private Vector3 Vector3Round(Vector3 source)
    {
        return new Vector3(Mathf.Round(source.x), Mathf.Round(source.y), Mathf.Round(source.z));
    }
    /// <summary>
    /// Flattens a point to the walker's height so the look rotations stay horizontal.
    /// </summary>
    private Vector3 Vector3PlayerY(Vector3 source)
    {
        return new Vector3(source.x, playerMovement.position.y, source.z);
    }

    /// <summary>
    /// Plays the path-fail sound and pulses the Nope animator flag for 0.1 s, clearing Reselect so
    /// the two flags never overlap.
    /// </summary>
    public void Nope()
    {
        StartCoroutine(PlayerNope());
    }
    IEnumerator PlayerNope()
    {
        AudioManager.Instance.PlaySoundEffect("event:/SFX/InGame/Path Fail");
        anim.SetBool("Reselect", false);
        anim.SetBool("Nope", true);
        yield return new WaitForSeconds(.1f);
        anim.SetBool("Nope", false);
    }
    /// <summary>
    /// Same pulse pattern for Reselect, with the selection sound.
    /// </summary>
    public void Reselect()
    {
        StartCoroutine(PlayerReselect());
    }
    IEnumerator PlayerReselect()
    {
        AudioManager.Instance.PlaySoundEffect("event:/SFX/InGame/Character Selected");
        anim.SetBool("Nope", false);
        anim.SetBool("Reselect", true);
        yield return new WaitForSeconds(.1f);
        anim.SetBool("Reselect", false);
    }

    /// <summary>
    /// Collapses the bridge under the current tile. The tile is freed and made unwalkable, and the
    /// bridge's stopTarget is set to the end opposite the tile the player came from.
    /// </summary>
    void CollapseBridge()
    {
        CollapseBridge collapseBridge = currentWaypoint.transform.parent.GetComponent<CollapseBridge>();
        currentWaypoint.globals.PlayerUsing = 0;
        currentWaypoint.globals.walkable = false;
        // Entering from the start end sends the player to the end end with the right-hand
        // collapse, and entering from the end end does the reverse.
        if (previousWaypoint == collapseBridge.waypointStart)
        {
            collapseBridge.stopTarget = collapseBridge.waypointEnd;
            currentWaypoint.activatedAnimator.SetTrigger("CollapseR");
        }
        else if (previousWaypoint == collapseBridge.waypointEnd)
        {
            collapseBridge.stopTarget = collapseBridge.waypointStart;
            currentWaypoint.activatedAnimator.SetTrigger("CollapseL");
        }
        else if (collapseBridge.stopTarget == collapseBridge.waypointStart)
        {
            // Entered from neither end, the existing stopTarget decides the collapse direction.
            currentWaypoint.activatedAnimator.SetTrigger("CollapseL");

        }
        else
        {
            currentWaypoint.activatedAnimator.SetTrigger("CollapseR");
        }
        currentWaypoint.activated = true;

    }
    #endregion
}
