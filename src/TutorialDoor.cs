/*
 * Shows the door message at checkpoint 5 and dismisses it once the door reports rotated pieces.
 * The door is the Door component on the last checkpoint. The message is queued with a 3-second
 * delay when starting at checkpoint 5, or later in Update once the input mode becomes door.
 */
using UnityEngine;

public class TutorialDoor : MonoBehaviour
{
    public UIMessage doorMessage;

    private GameManager gameManager;
    private Door door;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager.Instance;
        door = CheckpointManager.Instance.checkpoints[CheckpointManager.Instance.checkpoints.Length - 1].GetComponent<Door>();
        if(gameManager.CurrentCheckpoint == 5)
        {
            doorMessage.appearDelay = 3f;
            doorMessage.AddToMessageList();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (gameManager.CurrentCheckpoint == 5)
        {
            if (!doorMessage.addedToMessageList && PlayerManager.Instance.inputMode == PlayerManager.InputModes.door)
                doorMessage.AddToMessageList();
            if (door.HasRotatedPieces)
                doorMessage.dismiss = true;
        }
    }
}
