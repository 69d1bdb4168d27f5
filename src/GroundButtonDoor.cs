/*
 * Tints a door button's inner line from the door's gem colour toward the colour of the player
 * standing on it. Start builds one reusable gradient. ButtonActivation picks the player colour and
 * shows a pooled glow that follows the line. Update re-blends the gradient every frame while the
 * checkpoint is active. The gradient fields are created in Start, so ApplyHighlightedColor depends
 * on Start having run first.
 */
using UnityEngine;

public class GroundButtonDoor : GroundButton
{
    [Header("Door Specific")]
    public LineRenderer innerLine;
    private UIFollowObject myFollowObject;
    private Door myDoor;
    Color targetColor;
    Gradient g;
    GradientColorKey[] gck;
    GradientAlphaKey[] gak;

    private void Start()
    {
        myDoor = transform.parent.GetComponent<Door>();

        g = new Gradient();
        gck = new GradientColorKey[2];
        gak = new GradientAlphaKey[1];

        // Key 0 at 0.3 holds the pure colour and key 1 at 1.0 a copy pulled 20% toward black, so
        // (1, 0.5, 0) becomes (0.8, 0.4, 0); the single alpha key keeps the line opaque.
        gck[0].color = myDoor.gemColor;
        gck[0].time = 0.3f;
        gck[1].color = Color.Lerp(gck[0].color, Color.black, 0.2f);
        gck[1].time = 1.0f;

        gak[0].alpha = 1.0f;
        gak[0].time = 0.0f;

        g.SetKeys(gck, gak);
        innerLine.colorGradient = g;
    }

    public override void ButtonActivation(bool activate, bool reset)
    {
        active = activate;

        if (activate)
        {
            if (onSound != "")
            {
                // Pitch rises by 0.1 for each player already on the next checkpoint, so two
                // players give 0.2.
                AudioManager.Instance.PlaySoundEffect(onSound, "Pitch", CheckpointManager.Instance.PlayersOnNextCheckpoint * 0.1f);
            }

            
            // PlayerUsing is used directly as the index into playerColors here.
            targetColor = ColorManager.Instance.playerColors[myWaypointGlobals.PlayerUsing].CurrentProfile.primary;
            myFollowObject = CameraUI.Instance.doorGlows.GetPooledObject().GetComponent<UIFollowObject>();
            myFollowObject.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(targetColor.r, targetColor.g, targetColor.b, 0f);
            myFollowObject.FollowObject = buttonDoor.innerLine.transform;
            myFollowObject.gameObject.SetActive(true);
        }
        else
        {
            if (offSound != "")
            {
                AudioManager.Instance.PlaySoundEffect(offSound);
            }

            if (myFollowObject != null)
            {
                myFollowObject.TurnOff();
            }            
        }
    }

    public override void Update()
    {
        base.Update();

        if (myCheckpoint.checkpointState == Checkpoint.CheckpointStates.active)
        {
            ApplyHighlightedColor();
        }
    }

    protected override void ApplyHighlightedColor()
    {        
        // highlightedColor is the blend weight: 0 keeps the gem colour and 1 gives the full player
        // colour.
        gck[0].color = Color.Lerp(myDoor.gemColor, targetColor, highlightedColor);
        gck[1].color = Color.Lerp(gck[0].color, Color.black, 0.2f);

        g.SetKeys(gck, gak);
        innerLine.colorGradient = g;          
    }
}
