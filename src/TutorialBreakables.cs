/*
 * Drives the pot-breaking messages around checkpoints 3 to 5. foundTreasure starts from the
 * level's first collectable flag. If it is already set, only the get-to-door message is used;
 * otherwise the break-pots message shows until targetBreakable breaks, and then every breakable
 * message is queued. Start turns this object off past checkpoint 4 and queues the matching message
 * with a delay when starting at 4. Update queues messages once the previous checkpoint completes,
 * and at checkpoint 5 it dismisses them.
 */
using UnityEngine;

public class TutorialBreakables : MonoBehaviour
{
    public UIMessage breakPotsMessage;
    public UIMessage[] breakableMessages;
    public UIMessage getToDoor;
    public Breakable targetBreakable;
    public Checkpoint previousCheckpoint;

    private GameManager gameManager;
    private bool foundTreasure;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager.Instance;
        int currentCheckpoint = gameManager.CurrentCheckpoint;
        foundTreasure = LevelManager.Instance.CurrentLevel.collectablesFound[0];
        if (foundTreasure)
        {
            if (currentCheckpoint > 4)
            {
                gameObject.SetActive(false);
            }
            else if (currentCheckpoint == 4)
            {
                getToDoor.appearDelay = 3;
                getToDoor.AddToMessageList();
            }
        }
        else if (currentCheckpoint > 4)
        {
            gameObject.SetActive(false);
        }
        else if (currentCheckpoint == 4)
        {
            breakPotsMessage.appearDelay = 2;
            breakPotsMessage.AddToMessageList();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Checkpoint 3 is included so that breaking the target early still sets foundTreasure. The
        // breakable messages themselves are only queued at checkpoint 4.
        if (gameManager.CurrentCheckpoint == 3 || gameManager.CurrentCheckpoint == 4)
        {
            if (foundTreasure)
            {
                if (gameManager.CurrentCheckpoint == 4 && !getToDoor.addedToMessageList && previousCheckpoint.checkpointState == Checkpoint.CheckpointStates.complete)
                    getToDoor.AddToMessageList();
            }
            else
            {
                if (targetBreakable.Broken)
                {
                    if (gameManager.CurrentCheckpoint == 4)
                    {
                        // Only the first entry's flag is checked, so the whole array is queued
                        // together and only once.
                        if (!breakableMessages[0].addedToMessageList)
                        {
                            for (int i = 0; i < breakableMessages.Length; i++)
                            {
                                breakableMessages[i].AddToMessageList();
                            }
                        }
                        if (breakPotsMessage.addedToMessageList)
                        {
                            breakPotsMessage.dismiss = true;
                        }
                    }
                    // From the next frame on, the foundTreasure branch runs, which leads to the
                    // get-to-door message instead of the pots messages.
                    foundTreasure = true;
                }
                else if (gameManager.CurrentCheckpoint == 4 && !breakPotsMessage.addedToMessageList && previousCheckpoint.checkpointState == Checkpoint.CheckpointStates.complete)
                {
                    breakPotsMessage.AddToMessageList();
                }
            }
        }
        else if (gameManager.CurrentCheckpoint == 5)
        {
            // The first breakable message's dismiss flag keeps this block to a single run. That
            // run dismisses the pots message and every breakable message together.
            if (!breakableMessages[0].dismiss)
            {
                breakPotsMessage.dismiss = true;
                for (int i = 0; i < breakableMessages.Length; i++)
                {
                    breakableMessages[i].dismiss = true;
                }
            }
            if (getToDoor.addedToMessageList)
            {
                getToDoor.dismiss = true;
            }
        }
    }
}
