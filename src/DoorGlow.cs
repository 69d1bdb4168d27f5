/*
 * On start, makes its UIFollowObject track the last checkpoint's door inner line for the waypoint
 * at this object's sibling index.
 */
using UnityEngine;

public class DoorGlow : MonoBehaviour
{
    void Start()
    {
       transform.GetComponent<UIFollowObject>().FollowObject = CheckpointManager.Instance.checkpoints[CheckpointManager.Instance.checkpoints.Length -1].waypoints[transform.GetSiblingIndex()].globals.myButton.buttonDoor.innerLine.transform;
    }
}
