/*
 * Moves a selection marker across the waypoint grid and follows it each LateUpdate. MoveTarget
 * turns a stick direction into a one-tile step by raycasting out and then down, and picks the
 * found waypoint closest in height that the pathfinder reaches in a very short path. Portal tiles
 * are swapped for their linked side. ConfirmTarget asks the active player to path to the selected
 * waypoint. SwitchState only toggles the animator's Hide flag, except that inactive also drops the
 * followed waypoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class WalkTarget : MonoBehaviour {
    public enum States {
        inactive,
        searchForTarget,
        targetLocked
    }
    public States State;
    Animator animator;
    Waypoint followWaypoint;
    Player player;

    public void SwitchState(States targetState) {
        State = targetState;
        // Fetched lazily because SwitchState can be called before Start has run.
        if (animator == null) {
            animator = GetComponent<Animator>();
        }
        switch (State) {
        // inactive,
        case States.inactive:
            // Clearing it makes the next MoveTarget start again from the active player's current
            // waypoint.
            followWaypoint = null;
            animator.SetBool("Hide", true);
            break;
        // searchForTarget,
        case States.searchForTarget:
            animator.SetBool("Hide", false);
            break;
        // targetLocked
        case States.targetLocked:
            animator.SetBool("Hide", false);
            break;
        default:
            break;
        }
    }

    public Waypoint FollowWaypoint {
        set { followWaypoint = value; }
    }

    void Start() {
        animator = GetComponent<Animator>();
        player = transform.parent.GetComponent<Player>();
    }

    void LateUpdate() {
        if (followWaypoint != null) {
            // A waypoint's ground target, when set, takes precedence over the waypoint's own
            // position.
            if (followWaypoint.globals.groundTarget) {
                transform.position = followWaypoint.globals.groundTarget.transform.position;
                return;
            }
            transform.position = followWaypoint.transform.position;
        }
    }

    public void MoveTarget(Vector2 direction) {
        // Does nothing unless the game manager enables walk targets.
        if (GameManager.Instance.useWalkTargets) {
            // Input is rounded per axis and negated: (0.7, -0.2) gives (-1, 0, 0), and a full
            // diagonal gives a step in both x and z.
            Vector3 travelDirection = new Vector3(-Mathf.Round(direction.x), 0, -Mathf.Round(direction.y));
            LayerMask blockingLayerMask = Pathfinder.Instance.waypointBlockMask;
            LayerMask waypointLayerMask = Pathfinder.Instance.waypointMask;
            RaycastHit hit;
            Waypoint newFollowWaypoint = null;
            float raycastDown = 0.4f;
            if (followWaypoint == null) {
                followWaypoint = PlayerManager.Instance.ActivePlayer.currentWaypoint;
            }

            // Lowest height difference found so far; a candidate 20 or more units above or below
            // is never chosen.
            float bestWaypointHeightOffset = 20f;
            // Probes seven heights, from 3 units below to 3 above the followed waypoint, each
            // raised by 0.25.
            for (int i = -3; i < 4; i++) {
                Vector3 startPos = followWaypoint.transform.position + new Vector3(0, 0.25f + i, 0);
                Debug.DrawRay(startPos, travelDirection, Color.red, 1f);
                // The step counts only if a 1-unit ray in the travel direction hits no blocking
                // layer; then a 0.4-unit ray down from the neighbouring cell must hit a waypoint
                // collider.
                if (!Physics.Raycast(startPos, travelDirection, out hit, 1f, blockingLayerMask)) {
                    if (Physics.Raycast(startPos + travelDirection, -followWaypoint.transform.up, out hit,
                            raycastDown, waypointLayerMask)) {
                        // One collider can carry several Waypoint components, and each is
                        // considered.
                        Waypoint[] availableWaypoints = hit.collider.gameObject.GetComponents<Waypoint>();
                        foreach (var waypoint in availableWaypoints) {
                            float heightOffset = Mathf.Abs(waypoint.transform.position.y - followWaypoint.transform.position.y);
                            if (heightOffset < bestWaypointHeightOffset) {
                                List<Waypoint> path = Pathfinder.Instance.FindPath(followWaypoint, waypoint, PlayerManager.Instance.activePlayer);
                                // Only paths of one or two entries are accepted, which limits the
                                // selection to a direct step.
                                if ((path.Count > 0) && (path.Count < 3)) {
                                    bestWaypointHeightOffset = heightOffset;
                                    newFollowWaypoint = waypoint;
                                }
                            }
                        }
                    }
                }
            }
            if (newFollowWaypoint != null) {
                if (newFollowWaypoint.tileOption == Waypoint.TileType.Portal) {
                    // A portal is swapped for the Waypoint on the parent of its linked waypoint.
                    newFollowWaypoint = newFollowWaypoint.linkedWaypoint.transform.parent.GetComponent<Waypoint>();
                }
                FollowWaypoint = newFollowWaypoint;
                SwitchState(States.searchForTarget);
            }
        }
    }

    public void ConfirmTarget() {
        Player activePlayer = PlayerManager.Instance.ActivePlayer;
        if (followWaypoint != null) {
            // No path request when the marker already sits on the player's waypoint.
            if (followWaypoint != activePlayer.currentWaypoint) {
                activePlayer.PathRequest(followWaypoint, false);
            }
        }
    }
}
