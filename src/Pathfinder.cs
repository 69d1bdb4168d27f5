/*
 * Finds routes across a grid of Waypoint tiles with an A* search and records, on each tile along
 * the route, how a player should move into it. Each expanded waypoint gets its candidates from
 * four neighbour queries: flat steps found by raycasts, off-mesh links, boost-up moves and
 * boost-down moves. Each query refills the shared Neighbours list, so one result must be fully
 * walked before the next query runs. Costs, parents and the chosen move are written into fields on
 * the waypoints themselves, not into tables owned by this class. When the goal is chosen for
 * expansion, RetracePath follows parent links back to the start, copies each pending move onto
 * moveMethod and returns the route start-first. PathPossible reduces FindPath to a yes/no answer,
 * and FindPathToEmptyTile reuses the same passes with an unoccupied tile as the goal.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kept as one persistent instance reached through Instance. All search state lives in the fields
/// below and is rebuilt by each search, so one search must finish before another starts or the sets
/// and the Neighbours list would be replaced mid-run.
/// </summary>
public class Pathfinder : MonoBehaviour
{
    /// <summary>
    /// Set by the first Pathfinder to wake; any later copy destroys itself, so callers reach the
    /// search only through this field.
    /// </summary>
    [HideInInspector] public static Pathfinder Instance;

    /// <summary>
    /// Waypoints found but not yet expanded. Each iteration scans this list linearly for the lowest
    /// fCost, and every search starts it over with just the start waypoint.
    /// </summary>
    List<Waypoint> OpenSet;
    /// <summary>
    /// Waypoints already expanded. Every neighbour loop skips members of this list, so a waypoint
    /// is expanded at most once per search.
    /// </summary>
    List<Waypoint> ClosedSet;
    /// <summary>
    /// Result of whichever neighbour query ran last. Each query assigns a new list here, so the
    /// search loops read it right after the matching call and before the next one.
    /// </summary>
    List<Waypoint> Neighbours;

    /// <summary>
    /// Route built by RetracePath, start first. RetracePath assigns a new list each time, so a list
    /// handed to a caller earlier is not altered by later retraces.
    /// </summary>
    List<Waypoint> Path; 

    /// <summary>
    /// Layers holding waypoint colliders. The short downward casts use it to find the tile under a
    /// probe point, and the boost-up check uses it to see whether anything sits directly above a
    /// tile.
    /// </summary>
    public LayerMask waypointMask;
    /// <summary>
    /// Layers that block horizontal moves. Each direction is first probed 1 unit along this mask,
    /// and the direction is dropped if anything is hit.
    /// </summary>
    public LayerMask waypointBlockMask;



    /// <summary>
    /// Keeps a single surviving instance. The first one to wake claims Instance and persists across
    /// scene loads, and any other Pathfinder that wakes while Instance points elsewhere destroys
    /// its own GameObject.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            // Detaching comes first because DontDestroyOnLoad only takes effect on root
            // GameObjects, so a parented pathfinder would otherwise be unloaded with its parent.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else if (Instance != this)
            Destroy(gameObject);
    }

    /// <summary>
    /// A* search from StartWaypoint to TargetWaypoint for player pNum. It returns the route
    /// start-first with both ends included, or an empty list if the open set runs out first.
    /// Throughout, a PlayerUsing or playerPathUsing value of 0 or pNum passes the same checks, and
    /// any other value is handled as held by another player. As side effects, gCost, hCost, parent
    /// and pathfinderMoveMethod are written on every waypoint reached, and moveMethod and
    /// nextTilePosition are written on the route.
    /// </summary>
    public List<Waypoint> FindPath(Waypoint StartWaypoint, Waypoint TargetWaypoint, int pNum)
    {
        // Only the sets are reset here; waypoints keep cost values from earlier searches. The
        // OpenSet membership test in each pass lets the first visit of a search overwrite them.
        OpenSet = new List<Waypoint>();
        ClosedSet = new List<Waypoint>();

        OpenSet.Add(StartWaypoint);

        // The loop ends either when the target is chosen for expansion or when no unexpanded
        // waypoint remains.
        while (OpenSet.Count > 0)
        {
            Waypoint CurrentWaypoint = OpenSet[0];

            //Get the best waypoint in the OpenSet to work with 
            for (int i = 1; i < OpenSet.Count; i++)
            {
                // The lowest fCost wins; on equal fCost the lower hCost wins. Full ties keep the
                // earliest entry in OpenSet.
                if (OpenSet[i].globals.fCost < CurrentWaypoint.globals.fCost || OpenSet[i].globals.fCost == CurrentWaypoint.globals.fCost
                    && OpenSet[i].globals.hCost < CurrentWaypoint.globals.hCost)
                    CurrentWaypoint = OpenSet[i];
            }

            // Closing the waypoint before its neighbours are gathered means none of the four
            // passes below can put it back into OpenSet.
            OpenSet.Remove(CurrentWaypoint);
            ClosedSet.Add(CurrentWaypoint);

            //We have found our path
            if (CurrentWaypoint == TargetWaypoint)
            {
                // The target is tested only when it is chosen as the best open waypoint, not when
                // it is first discovered. A cheaper route found in between can therefore still
                // replace its parent before the retrace.
                RetracePath(StartWaypoint, TargetWaypoint);
                return Path;
            }

            #region Get Neighbours and Iterate Through
            // First pass: flat neighbours one unit away in the four horizontal directions of the
            // current tile.
            GetGenericNeighbours(CurrentWaypoint, pNum);

            //Iterate through all of the neighbours of our current, best waypoint in the open set
            foreach (Waypoint Neighbour in Neighbours)
            {
                // All four passes start with the same two filters: non-walkable tiles are never
                // entered, and closed tiles are not reconsidered.
                if (Neighbour.globals.walkable == false)
                    continue;
                if (ClosedSet.Contains(Neighbour))
                    continue;
                // This extra rule applies to flat moves only. A neighbour held by another player
                // is allowed only when the current tile can boost out and the neighbour can boost
                // in. Example with pNum 1: a neighbour with PlayerUsing 2 is skipped unless
                // canBoostOut on the current tile and canBoostIn on the neighbour are both true.
                if (!(Neighbour.globals.PlayerUsing == 0 || Neighbour.globals.PlayerUsing == pNum || ((CurrentWaypoint.globals.canBoostOut == true && Neighbour.globals.canBoostIn == true))))
                    continue;

                // The step cost comes from GetDistance with the tile being left as its first
                // argument. Its occupied-tile and Elevator penalties therefore fall on the move
                // out of such a tile.
                int newCostToNeighbour = CurrentWaypoint.globals.gCost + GetDistance(CurrentWaypoint, Neighbour);

                //if the neighbour we're currently looking at has a better (lower) g-score then it is better to get there from this new path
                if ((newCostToNeighbour < Neighbour.globals.gCost || !OpenSet.Contains(Neighbour)))
                {
                    //then update its scores
                    Neighbour.globals.gCost = newCostToNeighbour;
                    // The move chosen below depends on whether the current tile and the neighbour
                    // are held by another player. Other to other gives JumpToNext, and other to
                    // 0-or-pNum gives HopDown. 0-or-pNum to other gives HopUp, and 0-or-pNum to
                    // 0-or-pNum gives Walking, or HopOver in the platform and sled swap case. An
                    // unactivated Lever neighbour is treated like a held one. Example with pNum 1:
                    // leaving a tile with PlayerUsing 2 for one with PlayerUsing 0 gives HopDown.
                    Neighbour.globals.hCost = GetDistance(Neighbour, TargetWaypoint);

                    //set its parent
                    Neighbour.globals.parent = CurrentWaypoint;

                    //check to see if we are using path or not
                    if (CurrentWaypoint.globals.PlayerUsing == pNum || CurrentWaypoint.globals.PlayerUsing == 0)
                    {
                        //if its not on path it means we are able to move through (maybe able to swap in another moveable)
                        if (Neighbour.globals.PlayerUsing == pNum || Neighbour.globals.PlayerUsing == 0)
                        {
                            //Vortex case
                            if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopUp;
                            //Swap case
                            else if (Neighbour.globals.myMoveable != CurrentWaypoint.globals.myMoveable)
                            {
                                //PUSH sled/platform instead of swapping 
                                if (Neighbour.globals.myMoveable != null)
                                {
                                    // Swap case with a moveable on the neighbour: a
                                    // WeightedPlatform or Sled there gives HopOver, and any other
                                    // moveable type gives Walking.
                                    if (Neighbour.globals.myMoveable.moveableType == Moveable.MoveableTypes.WeightedPlatform || Neighbour.globals.myMoveable.moveableType == Moveable.MoveableTypes.Sled)
                                        Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopOver;
                                    else
                                        Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                                }
                                else if (CurrentWaypoint.globals.myMoveable != null)
                                {
                                    // This branch is reached only when the neighbour has no
                                    // moveable but the current tile has one, so the HopOver test
                                    // moves to the current tile's moveable. Stepping off a Sled
                                    // onto a bare tile gives HopOver, and stepping off any other
                                    // moveable type gives Walking.
                                    if (CurrentWaypoint.globals.myMoveable.moveableType == Moveable.MoveableTypes.WeightedPlatform || CurrentWaypoint.globals.myMoveable.moveableType == Moveable.MoveableTypes.Sled)
                                        Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopOver;
                                    else
                                        Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                                }
                                else
                                {
                                    //swaping, not getting a moveable
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                                }
                            }
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                        }
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopUp;
                    }
                    else
                    {
                        //can't move through path
                        if (Neighbour.globals.PlayerUsing == pNum || Neighbour.globals.PlayerUsing == 0)
                        {
                            //Vortex case
                            if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.JumpToNext;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopDown;
                        }
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.JumpToNext;
                    }

                    // A waypoint already in OpenSet is only re-scored, never added twice. Both
                    // Contains calls scan the list linearly.
                    if (!(OpenSet.Contains(Neighbour)))
                        OpenSet.Add(Neighbour);
                }
            }

            // Second pass: targets of off-mesh links on the current tile's GameObject. No
            // occupancy filter like the one in the flat pass runs here, so a linked tile held by
            // another player is still accepted. The move chosen below accounts for that.
            GetLinkedNeighbours(CurrentWaypoint, pNum);

            foreach (Waypoint Neighbour in Neighbours)
            {
                if (Neighbour.globals.walkable == false)
                    continue;
                if (ClosedSet.Contains(Neighbour))
                    continue;

                int newCostToNeighbour = CurrentWaypoint.globals.gCost + GetDistance(CurrentWaypoint, Neighbour);

                //if the neighbour we're currently looking at has a better (lower) g-score then it is better to get there from this new path
                if ((newCostToNeighbour < Neighbour.globals.gCost || !OpenSet.Contains(Neighbour)))
                {
                    //then update its scores
                    Neighbour.globals.gCost = newCostToNeighbour;
                    // hCost depends only on the neighbour and the target, so it comes out the same
                    // on every improvement. gCost, parent and the move method change together, so
                    // after any improvement they all describe the same incoming step.
                    Neighbour.globals.hCost = GetDistance(Neighbour, TargetWaypoint);

                    //set its parent
                    Neighbour.globals.parent = CurrentWaypoint;

                    //figure out how to go from one waypoint to the next
                    int yDiff = Mathf.RoundToInt(Neighbour.transform.position.y - CurrentWaypoint.transform.position.y);

                    //CASES FOR BOOST PATHS AND LADDERS
                    if (CurrentWaypoint.tileOption == Waypoint.TileType.LadderBottom)
                    {
                        // yDiff is the rounded height change from the current tile to the
                        // neighbour. A link to a tile 1.2 units higher gives 1 and takes the
                        // one-step ladder moves, while any other value, such as 2, falls to the
                        // LadderUp2 branch.
                        if (yDiff == 1)
                        {
                            // When the ladder bottom is held by 0 or pNum, the climb uses the
                            // LadderUp1 moves; when another player holds it, the climb becomes a
                            // boost. Either way, the _IntoBoosted form is chosen if the tile above
                            // is held by another player or is an unactivated Lever.
                            if (CurrentWaypoint.globals.PlayerUsing == pNum || CurrentWaypoint.globals.PlayerUsing == 0)
                            {
                                if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp1_IntoBoosted;
                                else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp1_IntoBoosted;
                                else
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp1;
                            }
                            else
                            {
                                //need to go into boosted path
                                if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp_IntoBoosted;
                                else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp_IntoBoosted;
                                else
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp;
                            }
                        }
                        else
                        {
                            // Height changes other than one at a ladder bottom use LadderUp2
                            // without checking who holds the bottom tile. Only the upper tile
                            // decides between the plain and _IntoBoosted forms.
                            if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp2_IntoBoosted;
                            else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp2_IntoBoosted;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp2;
                        }
                    }
                    //FOR LADDERS
                    else if (CurrentWaypoint.tileOption == Waypoint.TileType.LadderTop)
                    {
                        // From a ladder top, a drop of exactly one unit gives LadderDown1 onto a
                        // tile held by 0 or pNum. It gives BoostDown when the lower tile is held
                        // by another player or is an unactivated Lever. Any other height change
                        // takes the LadderDown2 forms.
                        if (yDiff == -1)
                        {
                            if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostDown;
                            else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostDown;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderDown1;
                        }
                        else
                        {
                            if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderDown2_IntoBoosted;
                            else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderDown2_IntoBoosted;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderDown2;
                        }
                    }
                    else if (CurrentWaypoint.tileOption == Waypoint.TileType.PortalDoor)
                    {
                        // Leaving a PortalDoor depends only on who holds the door tile, not the
                        // neighbour: 0 or pNum gives Walking, and anything else gives HopDown.
                        if (CurrentWaypoint.globals.PlayerUsing == pNum || CurrentWaypoint.globals.PlayerUsing == 0)
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopDown;
                    }
                    else if (CurrentWaypoint.tileOption == Waypoint.TileType.Portal)
                    {
                        // GetGenericNeighbours never returns Portal tiles, so this link pass is
                        // where a Portal-to-Portal hop receives its Teleport move.
                        if (Neighbour.tileOption == Waypoint.TileType.Portal)
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.Teleport;
                        else if (Neighbour.globals.PlayerUsing == 0 || Neighbour.globals.PlayerUsing == pNum)
                        {
                            if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopUp;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                        }
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopUp;
                    }

                    if (!(OpenSet.Contains(Neighbour)))
                        OpenSet.Add(Neighbour);
                }
            }
            #endregion



            #region BoostUp Part
            // Third pass: tiles one level up and one unit across. It has candidates only when the
            // current tile is held by another player and can boost out.
            GetBoostUpNeighbours(CurrentWaypoint, pNum);

            foreach (Waypoint Neighbour in Neighbours)
            {
                if (Neighbour.globals.walkable == false)
                    continue;
                if (ClosedSet.Contains(Neighbour))
                    continue;

                int newCostToNeighbour = CurrentWaypoint.globals.gCost + GetDistance(CurrentWaypoint, Neighbour);

                //if the neighbour we're currently looking at has a better (lower) g-score then it is better to get there from this new path
                if ((newCostToNeighbour < Neighbour.globals.gCost || !OpenSet.Contains(Neighbour)))
                {
                    //then update its scores
                    Neighbour.globals.gCost = newCostToNeighbour;
                    Neighbour.globals.hCost = GetDistance(Neighbour, TargetWaypoint);

                    //set its parent
                    Neighbour.globals.parent = CurrentWaypoint;

                    // Landing on a tile held by 0 or pNum is BoostUp. Landing on a tile held by
                    // another player, or on an unactivated Lever, is BoostUp_IntoBoosted.
                    if (Neighbour.globals.PlayerUsing == 0 || Neighbour.globals.PlayerUsing == pNum)
                    {
                        if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp_IntoBoosted;
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp;
                    }
                    else
                        Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp_IntoBoosted;

                    if (!(OpenSet.Contains(Neighbour)))
                        OpenSet.Add(Neighbour);
                }
            }
            #endregion

            #region BoostDown Part
            // Fourth pass: tiles one level down and one unit across that another player holds. An
            // Elevator tile yields none.
            GetBoostDownNeighbours(CurrentWaypoint, pNum);

            foreach (Waypoint Neighbour in Neighbours)
            {
                if (Neighbour.globals.walkable == false)
                    continue;
                if (ClosedSet.Contains(Neighbour))
                    continue;

                int newCostToNeighbour = CurrentWaypoint.globals.gCost + GetDistance(CurrentWaypoint, Neighbour);

                //if the neighbour we're currently looking at has a better (lower) g-score then it is better to get there from this new path
                if ((newCostToNeighbour < Neighbour.globals.gCost || !OpenSet.Contains(Neighbour)))
                {
                    //then update its scores
                    Neighbour.globals.gCost = newCostToNeighbour;
                    Neighbour.globals.hCost = GetDistance(Neighbour, TargetWaypoint);

                    //set its parent
                    Neighbour.globals.parent = CurrentWaypoint;

                    // Every neighbour from this pass is entered by BoostDown, whoever holds the
                    // current tile.
                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostDown;

                    if (!(OpenSet.Contains(Neighbour)))
                        OpenSet.Add(Neighbour);
                }
            }
            #endregion

        }

        // The target was never chosen for expansion. A new empty list is returned, and Path still
        // holds the result of any earlier retrace.
        return new List<Waypoint>();
    }

    /// <summary>
    /// Builds Path by following globals.parent from the target back to the start, then reverses it
    /// so the start is first and the target last. The loop stops only on reaching startWaypoint, so
    /// it relies on the parent chain set during the current search leading back there.
    /// </summary>
    void RetracePath(Waypoint startWaypoint, Waypoint targetWaypoint)
    {
        Path = new List<Waypoint>();
        Waypoint currentWaypoint = targetWaypoint;

        while (currentWaypoint != startWaypoint)
        {
            // On each route tile, nextTilePosition is the offset from its parent to the tile,
            // which is the step that arrives there. Example: a parent at (2,0,5) and a tile at
            // (3,0,5) give (1,0,0).
            currentWaypoint.nextTilePosition = currentWaypoint.transform.position - currentWaypoint.globals.parent.transform.position;
            // The move recorded during the search becomes moveMethod only for tiles on the
            // returned route. Other waypoints reached by the search keep the pending value only.
            currentWaypoint.moveMethod = currentWaypoint.pathfinderMoveMethod;
            Path.Add(currentWaypoint);
            currentWaypoint = currentWaypoint.globals.parent;
        }

        // When start and target are the same waypoint the loop adds nothing, and this guard leaves
        // the start's nextTilePosition as it was. The route is then just the start.
        if(Path.Count > 0)
            startWaypoint.nextTilePosition = Path[0].transform.position - startWaypoint.transform.position;

        startWaypoint.moveMethod = startWaypoint.pathfinderMoveMethod;

        // The start is added last so that Reverse puts it at index 0.
        Path.Add(startWaypoint);

        Path.Reverse();
    }

    /// <summary>
    /// Runs a full FindPath, so all of its side effects on the waypoints happen here too. A found
    /// route always contains at least the start, so a count of 0 comes only from a search that ran
    /// out of open waypoints.
    /// </summary>
    public bool PathPossible(Waypoint StartWaypoint, Waypoint TargetWaypoint, int pNum)
    {
        if(FindPath(StartWaypoint, TargetWaypoint, pNum).Count == 0)
            return false;
        else
            return true;
    }
    
    /// <summary>
    /// Integer step cost between two waypoints, taken from their rounded world-space offsets. The
    /// occupied and Elevator penalties are read from waypointA only, so the result is not
    /// symmetric: GetDistance(A, B) includes A's extras and GetDistance(B, A) does not. The
    /// searches pass the tile being left as waypointA for step costs and the neighbour as waypointA
    /// for hCost.
    /// </summary>
    int GetDistance(Waypoint waypointA, Waypoint waypointB)
    {
        // Each axis difference is rounded before its absolute value is taken, so an offset of 0.96
        // counts as 1 and 0.4 counts as 0.
        int xDistance = Mathf.Abs(Mathf.RoundToInt((waypointA.gameObject.transform.position.x - waypointB.gameObject.transform.position.x)));
        int yDistance = Mathf.Abs(Mathf.RoundToInt((waypointA.gameObject.transform.position.y - waypointB.gameObject.transform.position.y)));
        int zDistance = Mathf.Abs(Mathf.RoundToInt((waypointA.gameObject.transform.position.z - waypointB.gameObject.transform.position.z)));

        // Each unit of height difference, up or down, costs 20, twice a flat step.
        int pathCost = 20 * yDistance;

        int playerInPathCost = 0;
        // Worked example: leaving an Elevator tile whose PlayerUsing is nonzero, one unit up and
        // one unit along x, costs 20 for height, plus 30 and 20 in penalties, plus 10 flat, which
        // is 80.
        int elevatorPenalty = 0;

        if (waypointA.tileOption == Waypoint.TileType.Elevator)
            elevatorPenalty = 20;

        // Any nonzero PlayerUsing adds 30, including the searching player's own number, because
        // this method is not given pNum.
        if (waypointA.globals.PlayerUsing != 0)
            playerInPathCost = 30;

        // The flat part is the grid distance: 14 for each diagonal unit and 10 for each straight
        // one. For example, an offset of x=1, z=0 gives 10, x=1, z=1 gives 14 and x=-3, z=1 gives
        // 14 + 20 = 34.
        if (xDistance > zDistance)
            return (pathCost + playerInPathCost + elevatorPenalty + (14 * zDistance) + (10 * (xDistance - zDistance)));
        else
            return (pathCost + playerInPathCost + elevatorPenalty + (14 * xDistance) + (10 * (zDistance - xDistance)));
    }

    /// <summary>
    /// Fills Neighbours with waypoints one unit away along the current tile's own right, left,
    /// forward and back axes, at about the same height. For each direction, a 1-unit cast on
    /// waypointBlockMask must hit nothing. A 0.4-unit downward cast from the point one unit across
    /// must then hit a waypoint collider, and every Waypoint component on the hit object is
    /// considered.
    /// </summary>
    void GetGenericNeighbours(Waypoint waypoint, int pNum)
    {
        Neighbours = new List<Waypoint>();

        RaycastHit hit;

        // Starting 0.25 above the tile and casting 0.4 down reaches 0.15 below its height, so only
        // a tile at roughly the same level is found. Tiles a full level up or down come from the
        // boost and link passes instead.
        float raycastLength = 0.4f;
        Vector3 raycastStart = waypoint.transform.position + new Vector3(0f, 0.25f, 0f);

        // Directions come from the current tile's transform, so a rotated tile probes along its
        // rotated axes.
        if (!Physics.Raycast(raycastStart, waypoint.transform.right, out hit, 1f, waypointBlockMask))
        {
            if (Physics.Raycast((raycastStart + waypoint.transform.right), -waypoint.transform.up, out hit, raycastLength, waypointMask))
            {
                // One collider can carry several Waypoint components; each is filtered on its own.
                Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                foreach (Waypoint waypt in waypts)
                {
                    // All four directions apply the same filter, written here as one negated test
                    // and below as two identical branches. playerPathUsing must be 0 or pNum. A
                    // Portal is never added, a LaserBridge only when its playerSpecificTile equals
                    // pNum, a DoorButton only while its PlayerUsing is 0, and any other tile type
                    // always.
                    if (!(waypt.globals.playerPathUsing == 0 || waypt.globals.playerPathUsing == pNum))
                        continue;

                    if (waypt.tileOption == Waypoint.TileType.Portal || waypt.tileOption == Waypoint.TileType.LaserBridge)
                    {
                        if(waypt.tileOption == Waypoint.TileType.LaserBridge && pNum == waypt.globals.playerSpecificTile)
                            Neighbours.Add(waypt);
                    }
                    else if (waypt.tileOption == Waypoint.TileType.DoorButton)
                    {
                        if (waypt.globals.PlayerUsing == 0)
                            Neighbours.Add(waypt);
                    }
                    else
                    {
                        Neighbours.Add(waypt);
                    }
                }
            }
        }

        // Mirror of the right-hand probe along -right.
        if (!Physics.Raycast(raycastStart, -waypoint.transform.right, out hit, 1f, waypointBlockMask))
        {
            if (Physics.Raycast((raycastStart - waypoint.transform.right), -waypoint.transform.up, out hit, raycastLength, waypointMask))
            {
                Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                foreach (Waypoint waypt in waypts)
                {
                    //if walkable
                    if (waypt.globals.playerPathUsing == 0)
                    {
                        if (waypt.tileOption == Waypoint.TileType.Portal || waypt.tileOption == Waypoint.TileType.LaserBridge)
                        {
                            if (waypt.tileOption == Waypoint.TileType.LaserBridge && pNum == waypt.globals.playerSpecificTile)
                                Neighbours.Add(waypt);
                        }
                        else if (waypt.tileOption == Waypoint.TileType.DoorButton)
                        {
                            if (waypt.globals.PlayerUsing == 0)
                                Neighbours.Add(waypt);
                        }
                        else
                        {
                            Neighbours.Add(waypt);
                        }
                    }
                    else if (waypt.globals.playerPathUsing == pNum)
                    {
                        if (waypt.tileOption == Waypoint.TileType.Portal || waypt.tileOption == Waypoint.TileType.LaserBridge)
                        {
                            if (waypt.tileOption == Waypoint.TileType.LaserBridge && pNum == waypt.globals.playerSpecificTile)
                                Neighbours.Add(waypt);
                        }
                        else if (waypt.tileOption == Waypoint.TileType.DoorButton)
                        {
                            if (waypt.globals.PlayerUsing == 0)
                                Neighbours.Add(waypt);
                        }
                        else
                        {
                            Neighbours.Add(waypt);
                        }
                    }
                }
            }
        }

        // Forward probe, with the same block check, downward cast and filter.
        if (!Physics.Raycast(raycastStart, waypoint.transform.forward, out hit, 1f, waypointBlockMask))
        {
            if (Physics.Raycast((raycastStart + waypoint.transform.forward), -waypoint.transform.up, out hit, raycastLength, waypointMask))
            {
                Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                foreach (Waypoint waypt in waypts)
                {
                    if (waypt.globals.playerPathUsing == 0)
                    {
                        if (waypt.tileOption == Waypoint.TileType.Portal || waypt.tileOption == Waypoint.TileType.LaserBridge)
                        {
                            if (waypt.tileOption == Waypoint.TileType.LaserBridge && pNum == waypt.globals.playerSpecificTile)
                                Neighbours.Add(waypt);
                        }
                        else if (waypt.tileOption == Waypoint.TileType.DoorButton)
                        {
                            if (waypt.globals.PlayerUsing == 0)
                                Neighbours.Add(waypt);
                        }
                        else
                        {
                            Neighbours.Add(waypt);
                        }
                    }
                    else if (waypt.globals.playerPathUsing == pNum)
                    {
                        if (waypt.tileOption == Waypoint.TileType.Portal || waypt.tileOption == Waypoint.TileType.LaserBridge)
                        {
                            if (waypt.tileOption == Waypoint.TileType.LaserBridge && pNum == waypt.globals.playerSpecificTile)
                                Neighbours.Add(waypt);
                        }
                        else if (waypt.tileOption == Waypoint.TileType.DoorButton)
                        {
                            if (waypt.globals.PlayerUsing == 0)
                                Neighbours.Add(waypt);
                        }
                        else
                        {
                            Neighbours.Add(waypt);
                        }
                    }
                }
            }
        }

        // Backward probe, the last of the four.
        if (!Physics.Raycast(raycastStart, -waypoint.transform.forward, out hit, 1f, waypointBlockMask))
        {
            if (Physics.Raycast((raycastStart - waypoint.transform.forward), -waypoint.transform.up, out hit, raycastLength, waypointMask))
            {
                Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                foreach (Waypoint waypt in waypts)
                {
                    if (waypt.globals.playerPathUsing == 0)
                    {
                        if (waypt.tileOption == Waypoint.TileType.Portal || waypt.tileOption == Waypoint.TileType.LaserBridge)
                        {
                            if (waypt.tileOption == Waypoint.TileType.LaserBridge && pNum == waypt.globals.playerSpecificTile)
                                Neighbours.Add(waypt);
                        }
                        else if (waypt.tileOption == Waypoint.TileType.DoorButton)
                        {
                            if (waypt.globals.PlayerUsing == 0)
                                Neighbours.Add(waypt);
                        }
                        else
                        {
                            Neighbours.Add(waypt);
                        }
                    }
                    else if (waypt.globals.playerPathUsing == pNum)
                    {
                        if (waypt.tileOption == Waypoint.TileType.Portal || waypt.tileOption == Waypoint.TileType.LaserBridge)
                        {
                            if (waypt.tileOption == Waypoint.TileType.LaserBridge && pNum == waypt.globals.playerSpecificTile)
                                Neighbours.Add(waypt);
                        }
                        else if (waypt.tileOption == Waypoint.TileType.DoorButton)
                        {
                            if (waypt.globals.PlayerUsing == 0)
                                Neighbours.Add(waypt);
                        }
                        else
                        {
                            Neighbours.Add(waypt);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects the targets of off-mesh links. It reads every Waypoint component on the current
    /// waypoint's GameObject, not only the one passed in. A component's linkedWaypoint is added
    /// when offMeshLink and linkActive are both set and the linked tile's playerPathUsing is 0 or
    /// pNum. No distance or height check is made, so a link may join any two tiles.
    /// </summary>
    void GetLinkedNeighbours(Waypoint waypoint, int pNum)
    {
        Neighbours = new List<Waypoint>();

        Waypoint[] waypts = waypoint.transform.GetComponents<Waypoint>();

        foreach (Waypoint waypt in waypts)
        {
            if (waypt.offMeshLink)
            {
                //check if walkable
                if(waypt.linkedWaypoint.globals.playerPathUsing == 0 || waypt.linkedWaypoint.globals.playerPathUsing == pNum)
                {
                    if(waypt.linkActive)
                        Neighbours.Add(waypt.linkedWaypoint);
                }
            }
        }
    }

    /// <summary>
    /// Finds tiles one level higher and one unit across. It returns an empty list unless the
    /// current tile is held by another player and has canBoostOut set. Example with pNum 1: a tile
    /// with PlayerUsing 2 and canBoostOut true is checked, and one with PlayerUsing 0 or 1 yields
    /// nothing.
    /// </summary>
    void GetBoostUpNeighbours(Waypoint waypoint, int pNum)
    {
        Neighbours = new List<Waypoint>();

        RaycastHit hit;

        float raycastLength = 0.4f;
        Vector3 raycastStart = waypoint.transform.position + new Vector3(0f, 0.25f, 0f);

        if (waypoint.globals.PlayerUsing != 0 && waypoint.globals.PlayerUsing != pNum && waypoint.globals.canBoostOut)
        {
            // An upward cast hitting a waypoint collider within 1 unit means the space above is
            // taken, and no boost-up direction is tried.
            if (!Physics.Raycast(raycastStart, waypoint.transform.up, out hit, 1f, waypointMask))
            {
                // The probe origin is raised one unit in world y, so the four probes look for
                // tiles about one level above. Example: a tile at y=2 starts its probes at y=3.25
                // and finds tiles around y=3.
                raycastStart.y = raycastStart.y + 1;

                if (!Physics.Raycast(raycastStart, waypoint.transform.forward, out hit, 1f, waypointBlockMask))
                {
                    if (Physics.Raycast((raycastStart + waypoint.transform.forward), -waypoint.transform.up, out hit, raycastLength, waypointMask))
                    {
                        Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                        foreach (Waypoint waypt in waypts)
                        {
                            if (waypt.globals.playerPathUsing != 0 && waypt.globals.playerPathUsing != pNum)
                                continue;

                            // A candidate must allow boosting in and have playerPathUsing 0 or
                            // pNum. Who holds it is not checked here; FindPath picks BoostUp or
                            // BoostUp_IntoBoosted from that.
                            if (waypt.globals.canBoostIn == true)
                                Neighbours.Add(waypt);
                        }
                    }
                }

                if (!Physics.Raycast(raycastStart, -waypoint.transform.forward, out hit, 1f, waypointBlockMask))
                {
                    if (Physics.Raycast((raycastStart - waypoint.transform.forward), -waypoint.transform.up, out hit, raycastLength, waypointMask))
                    {
                        Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                        foreach (Waypoint waypt in waypts)
                        {
                            if (waypt.globals.playerPathUsing != 0 && waypt.globals.playerPathUsing != pNum)
                                continue;

                            if (waypt.globals.canBoostIn == true)
                                Neighbours.Add(waypt);
                        }
                    }
                }

                if (!Physics.Raycast(raycastStart, waypoint.transform.right, out hit, 1f, waypointBlockMask))
                {
                    if (Physics.Raycast((raycastStart + waypoint.transform.right), -waypoint.transform.up, out hit, raycastLength, waypointMask))
                    {
                        Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                        foreach (Waypoint waypt in waypts)
                        {
                            if (waypt.globals.playerPathUsing != 0 && waypt.globals.playerPathUsing != pNum)
                                continue;

                            if (waypt.globals.canBoostIn == true)
                                Neighbours.Add(waypt);
                        }
                    }
                }

                if (!Physics.Raycast(raycastStart, -waypoint.transform.right, out hit, 1f, waypointBlockMask))
                {
                    if (Physics.Raycast((raycastStart - waypoint.transform.right), -waypoint.transform.up, out hit, raycastLength, waypointMask))
                    {
                        Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                        foreach (Waypoint waypt in waypts)
                        {
                            if (waypt.globals.playerPathUsing != 0 && waypt.globals.playerPathUsing != pNum)
                                continue;

                            if (waypt.globals.canBoostIn == true)
                                Neighbours.Add(waypt);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds tiles one level lower and one unit across that another player holds. In each direction
    /// the move needs three things: nothing on waypointBlockMask within 1 unit, no waypoint at the
    /// same level one unit across, and a waypoint found by a 0.4-unit downward cast starting one
    /// unit lower.
    /// </summary>
    void GetBoostDownNeighbours(Waypoint waypoint, int pNum)
    {
        Neighbours = new List<Waypoint>();

        RaycastHit hit;

        float raycastLength = 0.4f;
        Vector3 raycastStart = waypoint.transform.position + new Vector3(0f, 0.25f, 0f);

        // An Elevator tile returns an empty list. Elsewhere the four directions are checked
        // independently, so several drops can be returned at once.
        if (waypoint.tileOption != Waypoint.TileType.Elevator)
        {
            if (!Physics.Raycast(raycastStart, waypoint.transform.forward, out hit, 1f, waypointBlockMask))
            {
                // The negated cast requires that no waypoint sits at the current level one unit
                // across. If one is there, that direction gives no drop.
                if (!Physics.Raycast((raycastStart + waypoint.transform.forward), -waypoint.transform.up, out hit, raycastLength, waypointMask))
                {
                    // Subtracting up moves the probe one unit lower. Example: from a tile at y=3,
                    // the probe starts near y=2.25 and reaches y=1.85, finding a tile about one
                    // level below.
                    if (Physics.Raycast(raycastStart + waypoint.transform.forward - waypoint.transform.up, -waypoint.transform.up, out hit, raycastLength, waypointMask))
                    {
                        Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                        foreach (Waypoint waypt in waypts)
                        {
                            if (waypt.globals.playerPathUsing != 0 && waypt.globals.playerPathUsing != pNum)
                                continue;

                            // Only a held tile that can boost in is accepted. With pNum 1, a tile
                            // with PlayerUsing 2 and canBoostIn true passes, while PlayerUsing 0
                            // or 1 does not.
                            if(waypt.globals.PlayerUsing != 0 && waypt.globals.PlayerUsing != pNum && waypt.globals.canBoostIn)
                                Neighbours.Add(waypt);
                        }
                    }
                }
            }

            if (!Physics.Raycast(raycastStart, -waypoint.transform.forward, out hit, 1f, waypointBlockMask))
            {
                if (!Physics.Raycast((raycastStart - waypoint.transform.forward), -waypoint.transform.up, out hit, raycastLength, waypointMask))
                {
                    if (Physics.Raycast(raycastStart - waypoint.transform.forward - waypoint.transform.up, -waypoint.transform.up, out hit, raycastLength, waypointMask))
                    {
                        Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                        foreach (Waypoint waypt in waypts)
                        {
                            if (waypt.globals.playerPathUsing != 0 && waypt.globals.playerPathUsing != pNum)
                                continue;

                            if (waypt.globals.PlayerUsing != 0 && waypt.globals.PlayerUsing != pNum && waypt.globals.canBoostIn)
                                Neighbours.Add(waypt);
                        }
                    }
                }
            }

            if (!Physics.Raycast(raycastStart, waypoint.transform.right, out hit, 1f, waypointBlockMask))
            {
                if (!Physics.Raycast((raycastStart + waypoint.transform.right), -waypoint.transform.up, out hit, raycastLength, waypointMask))
                {
                    if (Physics.Raycast(raycastStart + waypoint.transform.right - waypoint.transform.up, -waypoint.transform.up, out hit, raycastLength, waypointMask))
                    {
                        Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                        foreach (Waypoint waypt in waypts)
                        {
                            if (waypt.globals.playerPathUsing != 0 && waypt.globals.playerPathUsing != pNum)
                                continue;

                            if (waypt.globals.PlayerUsing != 0 && waypt.globals.PlayerUsing != pNum && waypt.globals.canBoostIn)
                                Neighbours.Add(waypt);
                        }
                    }
                }
            }

            if (!Physics.Raycast(raycastStart, -waypoint.transform.right, out hit, 1f, waypointBlockMask))
            {
                if (!Physics.Raycast((raycastStart - waypoint.transform.right), -waypoint.transform.up, out hit, raycastLength, waypointMask))
                {
                    if (Physics.Raycast(raycastStart - waypoint.transform.right - waypoint.transform.up, -waypoint.transform.up, out hit, raycastLength, waypointMask))
                    {
                        Waypoint[] waypts = hit.collider.gameObject.GetComponents<Waypoint>();

                        foreach (Waypoint waypt in waypts)
                        {
                            if (waypt.globals.playerPathUsing != 0 && waypt.globals.playerPathUsing != pNum)
                                continue;

                            if (waypt.globals.PlayerUsing != 0 && waypt.globals.PlayerUsing != pNum && waypt.globals.canBoostIn)
                                Neighbours.Add(waypt);
                        }
                    }
                }
            }
        }
    }

    #region Reverse Pathfinding
    //Same as normal pathfinding except for the fact that we are going to feed it a Start Waypoint that is NOT empty and target waypoint that IS empty
    public List<Waypoint> FindPathToEmptyTile(Waypoint StartWaypoint, int pNum)
    {
        // Searches outward from StartWaypoint for the first tile chosen for expansion whose
        // PlayerUsing is 0, using the same four neighbour passes as FindPath. With no fixed
        // target, hCost is measured back to StartWaypoint. Both sets are reset here just as in
        // FindPath.
        OpenSet = new List<Waypoint>();
        ClosedSet = new List<Waypoint>();

        OpenSet.Add(StartWaypoint);

        int iterations = 0;

        while (OpenSet.Count > 0)
        {

            iterations++;

            Waypoint CurrentWaypoint = OpenSet[0];

            //Get the best waypoint in the OpenSet to work with 
            for (int i = 1; i < OpenSet.Count; i++)
            {
                if (OpenSet[i].globals.fCost < CurrentWaypoint.globals.fCost || OpenSet[i].globals.fCost == CurrentWaypoint.globals.fCost
                    && OpenSet[i].globals.hCost < CurrentWaypoint.globals.hCost)
                    CurrentWaypoint = OpenSet[i];
            }

            OpenSet.Remove(CurrentWaypoint);
            ClosedSet.Add(CurrentWaypoint);           

            //We have found our path
            if (CurrentWaypoint.globals.PlayerUsing == 0 && CurrentWaypoint != StartWaypoint)
            {
                // The start is excluded by the goal test, so a start with PlayerUsing 0 still
                // leads to a search for another such tile. The returned route runs from the start
                // to that tile, both included.
                RetracePath(StartWaypoint, CurrentWaypoint);
                return Path;
            }

            #region Get Neighbours and Iterate Through
            GetGenericNeighbours(CurrentWaypoint, pNum);

            //Iterate through all of the neighbours of our current, best waypoint in the open set
            foreach (Waypoint Neighbour in Neighbours)
            {
                if (Neighbour.globals.walkable == false)
                    continue;
                if (ClosedSet.Contains(Neighbour))
                    continue;
                if (!(Neighbour.globals.PlayerUsing == 0 || Neighbour.globals.PlayerUsing == pNum || ((CurrentWaypoint.globals.canBoostOut == true && Neighbour.globals.canBoostIn == true))))
                    continue;

                // The flat-move choice matches FindPath except that no moveable check is made. A
                // step from a tile held by 0 or pNum onto another such tile is Walking, or HopUp
                // onto an unactivated Lever.
                int newCostToNeighbour = CurrentWaypoint.globals.gCost + GetDistance(CurrentWaypoint, Neighbour);

                //if the neighbour we're currently looking at has a better (lower) g-score then it is better to get there from this new path
                if ((newCostToNeighbour < Neighbour.globals.gCost || !OpenSet.Contains(Neighbour)))
                {
                    //then update its scores
                    Neighbour.globals.gCost = newCostToNeighbour;
                    // Unlike in FindPath, hCost here is the distance from the neighbour back to
                    // StartWaypoint.
                    Neighbour.globals.hCost = GetDistance(Neighbour, StartWaypoint);

                    //set its parent
                    Neighbour.globals.parent = CurrentWaypoint;

                    //check to see if we are using path or not
                    if (CurrentWaypoint.globals.PlayerUsing == pNum || CurrentWaypoint.globals.PlayerUsing == 0)
                    {
                        //if its not on path it means we are able to move through (maybe able to swap in another moveable)
                        if (Neighbour.globals.PlayerUsing == pNum || Neighbour.globals.PlayerUsing == 0)
                        {
                            //Vortex case
                            if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopUp;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                        }
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopUp;
                    }
                    else
                    {
                        //can't move through path
                        if (Neighbour.globals.PlayerUsing == pNum || Neighbour.globals.PlayerUsing == 0)
                        {
                            //Vortex case
                            if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.JumpToNext;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopDown;
                        }
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.JumpToNext;
                    }

                    if (!(OpenSet.Contains(Neighbour)))
                        OpenSet.Add(Neighbour);
                }
            }

            // Link pass as in FindPath. The one difference below is that leaving a Portal for a
            // non-Portal tile held by 0 or pNum always walks, with no Lever check.
            GetLinkedNeighbours(CurrentWaypoint, pNum);

            foreach (Waypoint Neighbour in Neighbours)
            {
                if (Neighbour.globals.walkable == false)
                    continue;
                if (ClosedSet.Contains(Neighbour))
                    continue;

                int newCostToNeighbour = CurrentWaypoint.globals.gCost + GetDistance(CurrentWaypoint, Neighbour);

                //if the neighbour we're currently looking at has a better (lower) g-score then it is better to get there from this new path
                if ((newCostToNeighbour < Neighbour.globals.gCost || !OpenSet.Contains(Neighbour)))
                {
                    //then update its scores
                    Neighbour.globals.gCost = newCostToNeighbour;
                    Neighbour.globals.hCost = GetDistance(Neighbour, StartWaypoint);

                    //set its parent
                    Neighbour.globals.parent = CurrentWaypoint;

                    //figure out how to go from one waypoint to the next
                    int yDiff = Mathf.RoundToInt(Neighbour.transform.position.y - CurrentWaypoint.transform.position.y);

                    //CASES FOR BOOST PATHS AND LADDERS
                    if (CurrentWaypoint.tileOption == Waypoint.TileType.LadderBottom)
                    {
                        if (yDiff == 1)
                        {
                            if (CurrentWaypoint.globals.PlayerUsing == pNum || CurrentWaypoint.globals.PlayerUsing == 0)
                            {
                                if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp1_IntoBoosted;
                                else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp1_IntoBoosted;
                                else
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp1;
                            }
                            else
                            {
                                //need to go into boosted path
                                if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp_IntoBoosted;
                                else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp_IntoBoosted;
                                else
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp;
                            }
                        }
                        else
                        {
                            if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp2_IntoBoosted;
                            else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp2_IntoBoosted;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderUp2;
                        }
                    }
                    //FOR LADDERS
                    else if (CurrentWaypoint.tileOption == Waypoint.TileType.LadderTop)
                    {
                        if (yDiff == -1)
                        {
                            // As in FindPath, a free lower tile gives LadderDown1 unless it is an
                            // unactivated Lever, and an occupied lower tile gives BoostDown.
                            if (Neighbour.globals.PlayerUsing == 0 || Neighbour.globals.PlayerUsing == pNum)
                            {
                                if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostDown;
                                else
                                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderDown1;
                            }
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostDown;
                        }
                        else
                        {
                            if (Neighbour.globals.PlayerUsing != 0 && Neighbour.globals.PlayerUsing != pNum)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderDown2_IntoBoosted;
                            else if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderDown2_IntoBoosted;
                            else
                                Neighbour.pathfinderMoveMethod = Player.PlayerStates.LadderDown2;
                        }
                    }
                    else if (CurrentWaypoint.tileOption == Waypoint.TileType.PortalDoor)
                    {
                        if (CurrentWaypoint.globals.PlayerUsing == pNum || CurrentWaypoint.globals.PlayerUsing == 0)
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopDown;
                    }
                    else if (CurrentWaypoint.tileOption == Waypoint.TileType.Portal)
                    {
                        if (Neighbour.tileOption == Waypoint.TileType.Portal)
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.Teleport;
                        else if (Neighbour.globals.PlayerUsing == 0 || Neighbour.globals.PlayerUsing == pNum)
                        {
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.Walking;
                        }
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.HopUp;
                    }

                    if (!(OpenSet.Contains(Neighbour)))
                        OpenSet.Add(Neighbour);
                }
            }
            #endregion



            #region BoostUp Part
            // The boost passes match FindPath except that hCost is measured to StartWaypoint.
            GetBoostUpNeighbours(CurrentWaypoint, pNum);

            foreach (Waypoint Neighbour in Neighbours)
            {
                if (Neighbour.globals.walkable == false)
                    continue;
                if (ClosedSet.Contains(Neighbour))
                    continue;

                int newCostToNeighbour = CurrentWaypoint.globals.gCost + GetDistance(CurrentWaypoint, Neighbour);

                //if the neighbour we're currently looking at has a better (lower) g-score then it is better to get there from this new path
                if ((newCostToNeighbour < Neighbour.globals.gCost || !OpenSet.Contains(Neighbour)))
                {
                    //then update its scores
                    Neighbour.globals.gCost = newCostToNeighbour;
                    Neighbour.globals.hCost = GetDistance(Neighbour, StartWaypoint);

                    //set its parent
                    Neighbour.globals.parent = CurrentWaypoint;

                    if (Neighbour.globals.PlayerUsing == 0 || Neighbour.globals.PlayerUsing == pNum)
                    {
                        if (Neighbour.tileOption == Waypoint.TileType.Lever && !Neighbour.activated)
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp_IntoBoosted;
                        else
                            Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp;
                    }
                    else
                        Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostUp_IntoBoosted;

                    if (!(OpenSet.Contains(Neighbour)))
                        OpenSet.Add(Neighbour);
                }
            }
            #endregion

            #region BoostDown Part
            GetBoostDownNeighbours(CurrentWaypoint, pNum);

            foreach (Waypoint Neighbour in Neighbours)
            {
                if (Neighbour.globals.walkable == false)
                    continue;
                if (ClosedSet.Contains(Neighbour))
                    continue;

                int newCostToNeighbour = CurrentWaypoint.globals.gCost + GetDistance(CurrentWaypoint, Neighbour);

                //if the neighbour we're currently looking at has a better (lower) g-score then it is better to get there from this new path
                if ((newCostToNeighbour < Neighbour.globals.gCost || !OpenSet.Contains(Neighbour)))
                {
                    //then update its scores
                    Neighbour.globals.gCost = newCostToNeighbour;
                    Neighbour.globals.hCost = GetDistance(Neighbour, StartWaypoint);

                    //set its parent
                    Neighbour.globals.parent = CurrentWaypoint;

                    Neighbour.pathfinderMoveMethod = Player.PlayerStates.BoostDown;

                    if (!(OpenSet.Contains(Neighbour)))
                        OpenSet.Add(Neighbour);
                }
            }
            #endregion

        }

        // No tile with PlayerUsing 0 was reached. An empty list signals failure, as in FindPath.
        return new List<Waypoint>();
    }
    #endregion


}
