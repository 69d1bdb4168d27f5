/*
 * Holds the per-tile data that pathfinding, the player and the walk target read. This covers the
 * tile type, an optional link to another waypoint with an on/off flag, and an activation state
 * mirrored to an animator. SetLinkStates switches a link; for a ladder top it also switches every
 * LadderBottom waypoint listed in the linked waypoint's globals. EnablePortals toggles both ends
 * of a portal link at once. ActivateTile records the activated flag and forwards it to the
 * animator.
 */
using UnityEngine;

/// <summary>
/// Information for the game to use and update pertaining to the specific waypoint that the player and the walk target can travel on.
/// </summary>
public class Waypoint : MonoBehaviour {
    [Header("Waypoint Options")]
    public TileType tileOption;
    public enum TileType {
        Generic,            // 0
        LadderBottom,       // 1
        LadderTop,          // 2
        Lever,              // 3
        CollapseBridge,     // 4
        WeightButton,       // 5
        CheckpointRune,     // 6
        DoorButton,         // 7
        PortalDoor,         // 8
        Portal,             // 9
        SpinPlatform,       // 10
        LaserBridge,        // 11
        LadderMiddle,       // 12
        Elevator,           // 13
        Sled,               // 14
    }
    [Header("Waypoint Link Options")]
    public bool offMeshLink;
    public Waypoint linkedWaypoint;
    public bool linkActive;
    [Header("Connected Attributes")]
    [Tooltip("If activated the interaction is complete, for example the checkpoint has been crossed or the bridge is collapsed")]
    public bool activated;
    public Animator activatedAnimator;
    [HideInInspector]
    public WaypointGlobals globals;
    [Header("Pathfinding Attributes")]
    public Player.PlayerStates pathfinderMoveMethod;
    public Player.PlayerStates moveMethod;
    public Vector3 nextTilePosition;

    public virtual void Awake() {
        // Globals come from the same GameObject, so SetLinkStates and EnablePortals rely on every
        // linked waypoint having this component.
        globals = GetComponent<WaypointGlobals>();
    }

    public void SetLinkStates(bool state, int indexInGlobals) {
        linkActive = state;
        TileType linkedTileType = TileType.Generic;
        switch (tileOption) {
        // ladder top links to ladder bottom
        case TileType.LadderTop:
            linkedTileType = TileType.LadderBottom;
            // Walks all waypoint options on the linked object, since one object can hold several
            // tile types.
            foreach (var subWaypoint in linkedWaypoint.globals.waypointOptions) {
                if (subWaypoint.tileOption == linkedTileType) {
                    subWaypoint.linkActive = state;
                }
            }
            break;
        default:
            break;
        }
    }

    public void EnablePortals(bool enabled) {
        if ((tileOption == TileType.Portal) || (tileOption == TileType.PortalDoor)) {
            Waypoint portalWaypoint = this;
            if (tileOption == TileType.PortalDoor) {
                portalWaypoint = transform.GetChild(0).GetComponent<Waypoint>(); // the waypoint on portal node 0
            }
            portalWaypoint.linkActive = enabled;
            // Both ends are set so the link is open or closed in each direction together.
            portalWaypoint.linkedWaypoint.linkActive = enabled;
        }
    }

    public virtual void ActivateTile(bool activate) {
        activated = activate;
        if (activatedAnimator != null) {
            // Skipped when no animator is assigned; the activated flag is still stored.
            activatedAnimator.SetBool("Activate", activate);
        }
    }
}
