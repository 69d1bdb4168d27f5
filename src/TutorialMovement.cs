/*
 * Runs the opening movement messages up to checkpoint 1. Start turns this object off past
 * checkpoint 1. Otherwise it blocks moving and switching players from popups and queues the
 * walk-in dialogue, with a 5.4-second delay at checkpoint 0. Update then dismisses the switch
 * message once a player other than 2 is active. It dismisses the move message once three players
 * stand on checkpoint 1 and none are moving, then disables itself.
 */
using UnityEngine;

public class TutorialMovement : MonoBehaviour
{
    [Header("Messages")]
    public UIMessage[] walkInDialogue;
    public UIMessage switchCharMessage;
    public UIMessage simpleMoveMessage;

    public Waypoint orangeTarget;

    private GameManager gameManager;
    private PlayerManager playerManager;
    private Checkpoint checkpoint;

    void Start()
    {
        gameManager = GameManager.Instance;
        playerManager = PlayerManager.Instance;
        checkpoint = CheckpointManager.Instance.checkpoints[1];

        if (gameManager.CurrentCheckpoint > 1)
        {
            gameObject.SetActive(false);
        }
        else 
        {
            playerManager.popup_canMovePlayers = false;
            playerManager.popup_canSwitchPlayers = Players.None;
            if (gameManager.CurrentCheckpoint == 0)
            {
                // Invoke finds WalkInDialogue by its name string, so renaming that method would
                // stop the dialogue without any compile error.
                Invoke("WalkInDialogue", 5.4f);
            }
            else
            {
                WalkInDialogue();
            }
        }
    }

    private void WalkInDialogue()
    {
        for (int i = 0; i < walkInDialogue.Length; i++)
        {
            // Null entries are skipped, so the array may contain empty slots.
            if (walkInDialogue[i] != null)
                walkInDialogue[i].AddToMessageList();
        }
        switchCharMessage.AddToMessageList();
        simpleMoveMessage.AddToMessageList();
    }

    private void Update()
    {
        if (gameManager.CurrentCheckpoint == 1)
        {
            int currPlayer = playerManager.activePlayer;
            if (!switchCharMessage.dismiss)
            {
                if (currPlayer != 2)
                {
                    switchCharMessage.dismiss = true;
                }
            }
            else if (!simpleMoveMessage.dismiss)
            {
                if (checkpoint.PlayersOnCheckpoint == 3 && playerManager.playersMoving == 0)
                {
                    simpleMoveMessage.dismiss = true;
                    this.enabled = false;
                }
            }
        }
    }
}
