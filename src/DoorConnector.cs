using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger volume on a door piece channel that records which neighbouring channels currently
/// overlap it.
/// </summary>
public class DoorConnector : MonoBehaviour
{
    public List<DoorPiece.Channel> connected;

    DoorPiece.Channel myChannel;
    public DoorPiece.Channel MyChannel
    {
        get
        {
            return myChannel;
        }
        set
        {
            myChannel = value;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "DoorConnector")
        {
            var newChannel = other.GetComponent<DoorConnector>().MyChannel;
            // A channel is listed once for each of its connectors overlapping this one, so it stays
            // connected until the last of them leaves (FindPower skips the repeats).
            connected.Add(newChannel);
        }
        else
        {
            // Non-connector colliders are ignored from then on so they raise no further trigger
            // events here.
            Physics.IgnoreCollision(GetComponent<Collider>(), other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "DoorConnector")
        {
            var newChannel = other.GetComponent<DoorConnector>().MyChannel;
            if (connected.Contains(newChannel))
            {
                connected.Remove(newChannel);
            }
        }
    }
}
