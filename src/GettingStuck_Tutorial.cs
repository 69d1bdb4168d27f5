/*
 * While its checkpoint is active, decides each frame whether the tutorial should report the
 * players as stuck, and tells CameraUI only when that verdict changes. It checks whether the stuck
 * player is out of place, tests the other players' sets against cant-be and must-be rules combined
 * with and/or, and lets an optional lever cancel the verdict. The AtCorrectPosition flags on the
 * serialized sets are rewritten as working state during the check.
 */
using UnityEngine;

public class GettingStuck_Tutorial : MonoBehaviour
{
	[SerializeField] private Lever lever;
	[SerializeField] private bool searchAfterLeverActive;
	[SerializeField] private PlayerAndWaypoints StuckPlayer;

	[SerializeField] private Operators CantBeOperator;
	[SerializeField] private PlayerAndWaypoints[] WhereOtherPlayersCantBe;
	[SerializeField] private Operators MustBeOperator;
	[SerializeField] private PlayerAndWaypoints[] WhereOtherPlayersMustBe;

	[SerializeField] private MoveableAndPosition PositionWhereMoveableIsStuck;

	[SerializeField] private Checkpoint myCheckpoint;

	private bool stuck;
	private bool stuckDelta;

	public enum Operators
	{
		and,
		or
	}

	void Update ()
	{
		if (myCheckpoint.checkpointState == Checkpoint.CheckpointStates.active) {
			stuck = false;
			StuckPlayer.AtCorrectPosition = true;
			foreach (WaypointGlobals waypoint in StuckPlayer.Waypoints) {
				// Player 0 means these waypoints must be unused; any user marks the position
				// wrong.
				if (StuckPlayer.Player == 0)
				{
					if (waypoint.PlayerUsing != 0)
					{
						StuckPlayer.AtCorrectPosition = false;

					}
				}
				else if (waypoint.PlayerUsing == StuckPlayer.Player)
				{
					// Standing on the waypoint still counts as wrong when the moveable both sits
					// at and targets its stuck position, or when no moveable is set.
					if (PositionWhereMoveableIsStuck.moveable != null) {
						if (PositionWhereMoveableIsStuck.moveable.currentMoveablePosition == PositionWhereMoveableIsStuck.stuckPosition
						&& PositionWhereMoveableIsStuck.moveable.currentTargetMoveablePosition == PositionWhereMoveableIsStuck.stuckPosition) {
							StuckPlayer.AtCorrectPosition = false;
						}
					} else {
						StuckPlayer.AtCorrectPosition = false;
					}


					// Other sets are re-evaluated only when the stuck player uses one of its
					// waypoints; otherwise they keep their previous flags.
					foreach (PlayerAndWaypoints set in WhereOtherPlayersCantBe) {
						// A cant-be set is correct unless its player is on one of its waypoints.
						set.AtCorrectPosition = true;
						foreach (WaypointGlobals currentWaypoint in set.Waypoints) {
							if (currentWaypoint.PlayerUsing == set.Player) {
								set.AtCorrectPosition = false;
							}
						}
					}
					foreach (PlayerAndWaypoints set in WhereOtherPlayersMustBe) {
						// A must-be set is correct if its player is on any of its waypoints.
						set.AtCorrectPosition = false;
						foreach (WaypointGlobals currentWaypoint in set.Waypoints) {
							if (currentWaypoint.PlayerUsing == set.Player) {
								set.AtCorrectPosition = true;
							}
						}
					}
				}
			}

			// Stuck stays false whenever the stuck player's position is correct.
			if (!StuckPlayer.AtCorrectPosition) {
				if (WhereOtherPlayersCantBe.Length == 0 && WhereOtherPlayersMustBe.Length == 0) {
					stuck = true;
				} else {
					// With and, any failing cant-be set means stuck; with or, only all sets
					// failing does, so an empty list gives stuck.
					if (CantBeOperator == Operators.and) {
						foreach (PlayerAndWaypoints set in WhereOtherPlayersCantBe) {
							if (!set.AtCorrectPosition) {
								stuck = true;
								break;
							}
						}
					} else if (CantBeOperator == Operators.or) {
						stuck = true;
						foreach (PlayerAndWaypoints set in WhereOtherPlayersCantBe) {
							if (set.AtCorrectPosition) {
								stuck = false;
								break;
							}
						}
					}
					// The must-be check only adds to the cant-be result: with "or" it runs only
					// while stuck is still false and there are must-be sets to check.
					if (MustBeOperator == Operators.and) {
						// With and, any failing must-be set makes it stuck whatever the cant-be
						// result was.
						foreach (PlayerAndWaypoints set in WhereOtherPlayersMustBe) {
							if (!set.AtCorrectPosition) {
								stuck = true;
								break;
							}
						}
					} else if (MustBeOperator == Operators.or && !stuck && WhereOtherPlayersMustBe.Length > 0) {
						stuck = true;
						foreach (PlayerAndWaypoints set in WhereOtherPlayersMustBe) {
							if (set.AtCorrectPosition) {
								stuck = false;
								break;
							}
						}
					}
				}

				// If searchAfterLeverActive is set, the verdict is cancelled until the lever is
				// activated; otherwise activating the lever cancels it.
				if (lever != null) {
					if (searchAfterLeverActive) {
						if (!lever.activated) {
							stuck = false;
						}
					} else {
						if (lever.activated) {
							stuck = false;
						}
					}
				}
			}

			// Pushes only changes, so CameraUI is written once per transition rather than every
			// frame.
			if (stuck != stuckDelta) {
				if (stuck) {
					CameraUI.Instance.Stuck = true;
				} else {
					CameraUI.Instance.Stuck = false;
				}
			}
			stuckDelta = stuck;
		}
	}


	[System.Serializable]
	public class PlayerAndWaypoints
	{
		/// <summary>
		/// Matched against WaypointGlobals.PlayerUsing; for StuckPlayer, 0 instead requires the
		/// waypoints to be unused.
		/// </summary>
		public int Player;
		public WaypointGlobals[] Waypoints;
		public bool AtCorrectPosition;
	}

	[System.Serializable]
	public class MoveableAndPosition
	{
		public Moveable moveable;
		/// <summary>
		/// Compared with both the moveable's current and target positions.
		/// </summary>
		public int stuckPosition;
	}
}
