using UnityEngine;

/// <summary>
/// Laser beam tinted in one player's colour with an alpha that fades in and out along its length.
/// </summary>
public class LaserBridge : MonoBehaviour {

    public float startDelay;
    public float phase;

    [Range(0f, 1f)]
    public float maxAlpha = 1.0f;

    [Range(1, 3)]
    public int player = 1;

    LineRenderer rend;
    float yStart;
	// Use this for initialization
	void Start ()
    {
        // startDelay is a normalised time (0 to 1) into the Phase clip, so bridges can start out
        // of step.
        GetComponent<Animator>().Play("Phase", 0, startDelay); //set phase at start
        rend = transform.GetComponent<LineRenderer>();

        yStart = rend.GetPosition(1).y;
        rend.colorGradient = MakeGradient();
    }

    Gradient MakeGradient()
    {
        Gradient g = new Gradient();
        GradientColorKey[] gck;
        GradientAlphaKey[] gak;

        gck = new GradientColorKey[1];
        // player runs from 1 to 3 and indexes the colour table directly; entry 0 is the shared colour.
        gck[0].color = ColorManager.Instance.playerColors[player].CurrentProfile.primary;
        gck[0].time = 0.0F;

        gak = new GradientAlphaKey[3];
        gak[0].alpha = 0.0f;
        gak[0].time = 0.0f;
        gak[1].alpha = maxAlpha;
        gak[1].time = 0.5f;
        gak[2].alpha = 0.0f;
        gak[2].time = 1.0f;

        g.SetKeys(gck, gak);

        return g;
    }

    /// <summary>
    /// The gradient is rebuilt only while the colour-blind pause screen is open, so profile changes
    /// show at once.
    /// </summary>
    void Update() //just to update color during play
    {
        if (CameraUI.Instance.UIState == CameraUI.UIStates.pauseColorBlind)
        {
            rend.colorGradient = MakeGradient();
        }

        // phase moves the end point along z; it is probably driven by the Phase animation.
        rend.SetPosition(1, new Vector3(0, yStart, phase));
    }
}
