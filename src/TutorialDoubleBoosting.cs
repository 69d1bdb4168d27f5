/*
 * Runs the double-boost messages at checkpoint 3 in stages. First it queues boostChain and
 * dontForget. It dismisses boostChain when a player reaches upperWaypoint. It then dismisses
 * dontForget and unlocks achievement 1 once middleWaypoint's PlayerUsing is 0, after which the
 * component disables itself. Start turns this object off past checkpoint 3 and queues both
 * messages when starting at 3.
 */
using UnityEngine;

public class TutorialDoubleBoosting : MonoBehaviour
{
    public UIMessage boostChain;
    public UIMessage dontForget;
    public Waypoint upperWaypoint;
    public Waypoint middleWaypoint;
    private int startingCheckpoint;
    public Checkpoint previousCheckpoint;

    private GameManager gameManager;
    private PlayerManager playerManager;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager.Instance;
        playerManager = PlayerManager.Instance;
        startingCheckpoint = gameManager.CurrentCheckpoint;

        if (startingCheckpoint > 3)
        {
            gameObject.SetActive(false);
        }
        else if (startingCheckpoint == 3)
        {
            boostChain.appearDelay = 1.5f;
            boostChain.AddToMessageList();
            dontForget.AddToMessageList();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (gameManager.CurrentCheckpoint == 3 && previousCheckpoint.checkpointState == Checkpoint.CheckpointStates.complete)
        {
            if (!boostChain.addedToMessageList)
            {
                boostChain.AddToMessageList();
                dontForget.AddToMessageList();
            }
            else if (!boostChain.dismiss)
            {
                // Indices 1 to 3 are checked, so player[0] is never tested. Any of those three
                // reaching upperWaypoint ends this stage.
                for (int i = 1; i < 4; i++)
                {
                    if (playerManager.player[i].currentWaypoint == upperWaypoint)
                    {
                        boostChain.dismiss = true;
                    }
                }
            }
            else if (!dontForget.dismiss && middleWaypoint.globals.PlayerUsing == 0)
            {
                if (!AchievementManager.Instance.AchievementUnlocked(1))
                    AchievementManager.Instance.UnlockAchievement(1, true, 1.5f, true);
                dontForget.dismiss = true;
                this.enabled = false;
            }
        }
    }
}
