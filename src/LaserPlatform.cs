/*
 * A waypoint laid out as a laser bridge in one player's colour. Start detaches the first child to
 * the scene root, moves this object under master, and registers with the checkpoint. It then sets
 * every vertex-colour component to globals.playerSpecificTile and colours the line with that
 * player's primary colour. Update repaints while the colour-blind pause screen is open, and
 * ActivateTile opens the animator and silences the particles.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class LaserPlatform : Waypoint {

    [Header("Laser Bridge Stuff")]
    public ChangeVertexColors[] changeVertexColors;
    public LineRenderer rend;
    [Required]
    public Checkpoint myCheckpoint;
    [SerializeField]
    private Transform master;
    [SerializeField]
    private ParticleSystem particles;
    private ParticleSystem.EmissionModule emission;

    private void Start()
    {
        // The child is detached before this object is reparented, so it keeps its world position
        // instead of following master.
        transform.GetChild(0).SetParent(null, true);
        transform.SetParent(master, true);
        myCheckpoint.laserPlatforms.Add(this);

        foreach (ChangeVertexColors changingColor in changeVertexColors)
        {
            if (changingColor.Player != globals.playerSpecificTile)
            {
                changingColor.Player = globals.playerSpecificTile;
            }
        }

        emission = particles.emission;

        UpdateColors();
    }

    void UpdateColors()
    {
        rend.colorGradient = MakeGradient(ColorManager.Instance.playerColors[globals.playerSpecificTile].CurrentProfile.primary);
    }

    Gradient MakeGradient(Color color)
    {
        Gradient g = new Gradient();
        GradientColorKey[] gck;
        GradientAlphaKey[] gak;

        gck = new GradientColorKey[1];
        gck[0].color = color;
        gck[0].time = 0.0F;

        gak = new GradientAlphaKey[3];
        // Alpha is 0.8 at both ends of the line and dips to 0.65 at its middle.
        gak[0].alpha = 0.8f;
        gak[0].time = 0.0f;
        gak[1].alpha = 0.65f;
        gak[1].time = 0.5f;
        gak[2].alpha = 0.8f;
        gak[2].time = 1.0f;

        g.SetKeys(gck, gak);

        return g;
    }

    void Update() //just to update color during play
    {
        if (CameraUI.Instance.UIState == CameraUI.UIStates.pauseColorBlind)
        {
            UpdateColors();
        }
    }

    public override void ActivateTile(bool activate)
    {
        activated = activate;
        activatedAnimator.SetBool("Open", activate);

        if (activate)
        {
            emission.rateOverTime = 0;
        }
        else
        {
            emission.rateOverTime = 5;
        }
    }
}
