/*
 * Maps GameManager's checkpoint counter onto this scene's Checkpoint array to give the previous,
 * current and next checkpoints. The counter is read as one ahead of the array: 0 and 1 both mean
 * checkpoints[0], and 3 gives previous checkpoints[1], current checkpoints[2] and next
 * checkpoints[3]. Next is null past the end, so PlayersOnNextCheckpoint reports 0 there; each
 * Awake overwrites Instance.
 */
using Sirenix.Utilities;
using Sirenix.OdinInspector;
using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    public static CheckpointManager Instance;

    [Space]
    [PropertyOrder(1)]
    public Checkpoint[] checkpoints;

    public Checkpoint PreviousCheckpoint
    {
        get
        {
            //GameManager checkpoint - intro (1) = checkpoint
            int managerCheckpoint = GameManager.Instance.CurrentCheckpoint;

            // checkpoint previous = checkpoint behind by one
            if(managerCheckpoint <= 1)
            {
                // Counter 0 or 1 has no earlier entry, so the first checkpoint stands in as its
                // own previous.
                return checkpoints[0];
            }
            else
            {
                return checkpoints[managerCheckpoint - 2];
            }
        }
    }
    
    public Checkpoint CurrentCheckpoint
    {
        get
        {
            //GameManager checkpoint - intro (1) = checkpoint
            int managerCheckpoint = GameManager.Instance.CurrentCheckpoint;
            //Fix for first level
            if (managerCheckpoint <= 0)
                return checkpoints[0];
            else
                managerCheckpoint = managerCheckpoint - 1;

            return checkpoints[managerCheckpoint];
        }
    }

    public Checkpoint NextCheckpoint
    {
        get
        {
            int managerCheckpoint = GameManager.Instance.CurrentCheckpoint;

            // Counter 0 skips to checkpoints[1] because checkpoints[0] is already current; an
            // array of one returns that same entry.
            if(managerCheckpoint == 0)
            {
                if(checkpoints.Length > 1)
                {
                    return checkpoints[1];
                }
                else
                {
                    return checkpoints[0];
                }
            }
            else
            {
                // Example: with 5 checkpoints, counter 5 returns null because checkpoints[4] is
                // already the current one.
                if(managerCheckpoint >= checkpoints.Length)
                {
                    return null;                    
                }
                else
                {
                    return checkpoints[managerCheckpoint];
                }
            }
        }
    }

    public int PlayersOnNextCheckpoint
    {
        get
        {
            if(NextCheckpoint != null)
            {
                // NextCheckpoint is evaluated again here, recomputed from the counter each time.
                return NextCheckpoint.PlayersOnCheckpoint;
            }
            else
            {
                return 0;
            }
        }
    }

    void Awake()
    {
        Instance = this;
    }
}
