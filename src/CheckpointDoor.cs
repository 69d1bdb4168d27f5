/// <summary>
/// On completion, after the base setup, a door checkpoint also sets the buttons on all its
/// waypoints to inactive.
/// </summary>
public class CheckpointDoor : Checkpoint
{

    public override void SwitchCheckpointState(CheckpointStates target)
    {
        base.SwitchCheckpointState(target);
        switch (target)
        {
            case CheckpointStates.complete:
                foreach (Waypoint waypoint in waypoints)
                {
                    waypoint.globals.myButton.SwitchButtonState(GroundButton.ButtonStates.inactive, false);
                }
                break;
        }
    }
}
