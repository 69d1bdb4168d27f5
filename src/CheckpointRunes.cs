/*
 * In a rune checkpoint, StartMovement stops the timer, plays the completion audio, sets every rune
 * moving and shuts the buttons and laser platforms. MoveFinished then completes the checkpoint and
 * may activate the next one.
 */
using FMODUnity;
using UnityEngine;

public class CheckpointRunes : Checkpoint
{
    [Header("Rune Specific")]
    public Rune[] runes;
    int movesFinished;
    [EventRef]
    public string checkpointComplete;

    public override void SwitchCheckpointState(CheckpointStates target)
    {
        base.SwitchCheckpointState(target);
        switch (target)
        {
            case CheckpointStates.complete:
                // Within the first half second of the level, runes 0 to 2 snap to their targets,
                // so checkpoints completed at load show their runes already in place.
                if (Time.timeSinceLevelLoad < 0.5f)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        runes[i].transform.position = runes[i].runeTarget.transform.position;
                    }
                }
                
                break;
        }
    }

    public void StartMovement()
    {
        StopTimer = true;        
        AudioManager.Instance.MusicLayer = CheckpointIndex;
        AudioManager.Instance.PlaySoundEffect(checkpointComplete);
        for (int i = 0; i < runes.Length; i++)
        {
            runes[i].MoveRune();
        }
        for (int i = 0; i < moveableButtons.Count; i++)
        {
            moveableButtons[i].SwitchButtonState(GroundButton.ButtonStates.inactive, false);
        }
        StartCoroutine(PlayerManager.Instance.player[PlayerManager.Instance.activePlayer].OpenLaserPlatforms(false));
    }

    public void MoveFinished()
    {
        movesFinished++;
        PlayerManager.Instance.checkpoint_canMovePlayers = true;
        // Only the first call completes the checkpoint, since movesFinished is never reset here.
        // The next checkpoint is activated unless the current one uses exitDoor mode or the next
        // one is already active.
        if (movesFinished == 1)
        {
            SwitchCheckpointState(CheckpointStates.complete);
            if (CheckpointManager.Instance.CurrentCheckpoint.checkpointMode != CheckpointModes.exitDoor
                && CheckpointManager.Instance.NextCheckpoint.checkpointState != CheckpointStates.active)
            {
                CheckpointManager.Instance.NextCheckpoint.SwitchCheckpointState(CheckpointStates.active);
            }
        }
    }       
}
