using UnityEngine;

/// <summary>
/// Deals with all animation events happening on the player's animation object.
/// </summary>
public class PlayerAnimationEvents : MonoBehaviour
{   
    private Player player;
    private AudioManager audioManager;

    [FMODUnity.EventRef] public string footstepStone;
    [FMODUnity.EventRef] public string footstepWood;
    [FMODUnity.EventRef] public string footstepSnow;
    [FMODUnity.EventRef] public string footstepLaser;
    [FMODUnity.EventRef] public string characterHit;
    [FMODUnity.EventRef] public string loseBalance;
    [FMODUnity.EventRef] public string hop;

    private void Start()
    {
        // The Player sits two levels above this animation object, so this component must stay on a
        // grandchild of the Player or the lever, booster, footstep and door events fail.
        player = transform.parent.parent.GetComponent<Player>();
        audioManager = AudioManager.Instance;
    }

    #region Playing the sound for animation events

    // ------------------------------------------------------------------------
    // Play the sound for various animation events
    // ------------------------------------------------------------------------

    // Play the lose balance sound.
    private void PlayLoseBalance()
    {
        AudioManager.Instance.PlaySoundEffect(loseBalance);
    }

    // Play the hop sound randomly only a percentage of the time.
    private void PlayHop()
    {
        // Random.Range with ints excludes the upper bound, so percent is 0 to 3 and the hop plays
        // on 3 of 4 calls, about 75%.
        int percent = Random.Range(0, 4);
        bool play = percent < 3;
        if (play)
            AudioManager.Instance.PlaySoundEffect(hop);
    }

    // Trigger the lever to toggle off.
    private void TriggerLever()
    {
        // Check if the player is currently standing on a lever.
        if (player.thePath.Count > 0 && player.thePath[0].tileOption == Waypoint.TileType.Lever && !player.thePath[0].activated)
            player.thePath[0].GetComponent<Lever>().ActivateTile(true);
    }

    // Boosting on
    private void BoostedOn()
    {
        player.UseBooster(true);
        AudioManager.Instance.PlaySoundEffect(characterHit);
    }

    // Boosting off
    private void BoostedOff()
    {
        player.UseBooster(false);
    }

    // Lock the booster off after pressing it once.
    // Used when pressed and charging is needed rather than just being continuously pressed.
    private void BoosterLockOff()
    {
        player.LockBooster(false);
    }

    // Play a footstep sound based on the surface type of the player's master.
    private void PlayFootstep()
    {
        // Make sure the player's master is not null.
        if (player.Master != null)
        {
            WaypointGlobals.SurfaceTypes surface = player.Master.globals.SurfaceType;

            // Surfaces with no matching branch leave this null, so no footstep plays for them.
            string surfaceSound = null;

            if (surface == WaypointGlobals.SurfaceTypes.Stone)
                surfaceSound = footstepStone;
            else if (surface == WaypointGlobals.SurfaceTypes.Wood)
                surfaceSound = footstepWood;
            else if (surface == WaypointGlobals.SurfaceTypes.Snow)
                surfaceSound = footstepSnow;
            else if (surface == WaypointGlobals.SurfaceTypes.Laser)
                surfaceSound = footstepLaser;

            if (surfaceSound != null)
                AudioManager.Instance.PlaySoundEffect(surfaceSound);
        }
    }

    // Plays the given sound effect.
    private void PlaySoundEffect(string effect)
    {
        // Animation events call these methods by name, so renaming any of them breaks the matching
        // clip events without a compile error.
        AudioManager.Instance.PlaySoundEffect(effect);
    }

    // Reset the door press parameter on the player's animator.
    private void DisableButtonPress()
    {
        player.anim.SetInteger("DoorPress", 0);
    }

    #endregion
}
