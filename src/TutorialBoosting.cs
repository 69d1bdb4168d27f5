/*
 * Shows the climb-up message while checkpoint 2 is current and dismisses it once player 2 uses any
 * of the upper waypoints. Start turns this object off for later checkpoints. When play starts at
 * checkpoint 2, Start queues the message with a 2-second delay. Otherwise Update queues it once
 * the previous checkpoint is complete.
 */
using UnityEngine;

public class TutorialBoosting : MonoBehaviour
{
    [Header("Messages")]
    public UIMessage climbUp;
    private int startingCheckpoint;
    public Waypoint[] upperWaypoints;
    public Checkpoint previousCheckpoint;

    private GameManager gameManager;
    private PlayerManager playerManager;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager.Instance;
        playerManager = PlayerManager.Instance;
        startingCheckpoint = gameManager.CurrentCheckpoint;

        if (startingCheckpoint > 2)
        {
            gameObject.SetActive(false);
        }
        else if (startingCheckpoint == 2)
        {
            climbUp.appearDelay = 2;
            climbUp.AddToMessageList();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (gameManager.CurrentCheckpoint == 2 && previousCheckpoint.checkpointState == Checkpoint.CheckpointStates.complete)
        {
            if (!climbUp.addedToMessageList)
            {
                climbUp.AddToMessageList();
            }
            else if (climbUp.dismiss == false)
            {
                for (int i = 0; i < upperWaypoints.Length; i++)
                {
                    // Only a PlayerUsing value of 2 counts. Achievement 0 is unlocked only if it
                    // is not already unlocked, and the loop goes on checking the remaining
                    // waypoints.
                    if (upperWaypoints[i].globals.PlayerUsing == 2)
                    {
                        if (!AchievementManager.Instance.AchievementUnlocked(0))
                            AchievementManager.Instance.UnlockAchievement(0, true, 1.5f, true);
                        climbUp.dismiss = true;
                    }
                }
            }
        }
    }
}
