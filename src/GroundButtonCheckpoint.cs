/*
 * Extends a ground button so activation opens its rune's animator and plays a pad sound pitched by
 * the players on the next checkpoint, and deactivation closes the rune.
 */
using UnityEngine;

public class GroundButtonCheckpoint : GroundButton
{    
    [Header("Checkpoint Specific")]
    public Rune rune;    

    public override void ButtonActivation(bool activate, bool reset)
    {
        base.ButtonActivation(activate, reset);
        if (active)
        {
            AudioManager.Instance.PlaySoundEffect("event:/SFX/InGame/Pad Open", "Pitch", CheckpointManager.Instance.PlayersOnNextCheckpoint * 0.1f);
            rune.anim.SetBool("Open", true);
        }
        else
        {
            rune.anim.SetBool("Open", false);
        }
    }
}
