/*
 * Drives a checkpoint rune that glows toward its player's accent colour and, once MoveRune is
 * called, flies to runeTarget. Each axis follows its own animation curve, and the rotation follows
 * a fourth. MoveRune takes control from the player, makes the rune's waypoint unwalkable and picks
 * a random start delay and a distance-based duration. Update then advances the flight. When the
 * rune first comes within 0.35 units of the target, control and walkability are restored, the
 * parent CheckpointRunes is told the move finished, and the hit sound plays once. Past 65% of the
 * flight, the linked ground button is switched to inactive.
 */
using FMODUnity;
using UnityEngine;

public class Rune : MonoBehaviour {
    public AnimationCurve x;
    public AnimationCurve y;
    public AnimationCurve z;
    public AnimationCurve rotate;
    /// <summary>
    /// Index into the per-player arrays of PlayerManager and ColorManager, so it must stay within 0
    /// to 3.
    /// </summary>
    [Range(0, 3)]
    public int player;
    private Color startColor;
    public float glow;
    public float spinSpeed;
    private float lastGlow;
    private Vector3 eulerRotations;
    private Transform runeSpinner;
    public Transform runeTarget;
    public Animator anim;
    public GroundButton myButton;
    private CheckpointRunes checkpoint;
    public Waypoint myWaypoint;
    [SerializeField]
    private ChangeVertexColors[] colorChangers;
    private int colorChangersLength;
    private float runeStartDelay;
    public bool moving;
    private float currentLerpTime;
    /// <summary>
    /// Placeholder duration; MoveRune recomputes it before each flight.
    /// </summary>
    private float lerpTime = 1.5f;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private Quaternion targetRotation;
    [EventRef]
    [SerializeField]
    private string hitWallSound;
    private bool playedHitSound;
    void Start() {
        // Starts the idle clip at a random normalized time, so several runes don't animate in
        // step.
        anim.Play("Close_Idle", -1, Random.Range(0f, 1f));
        // The spinning part is the first child of the first child.
        runeSpinner = transform.GetChild(0).transform.GetChild(0).transform;
        checkpoint = transform.parent.GetComponent<CheckpointRunes>();
        eulerRotations = runeSpinner.eulerAngles;
        // Integer Random.Range excludes its maximum, so the starting yaw is a whole number from 0
        // to 119 degrees.
        eulerRotations = new Vector3(eulerRotations.x, (float)Random.Range(0, 120), eulerRotations.z);
        runeSpinner.eulerAngles = eulerRotations;
        glow = 0f;
        spinSpeed = 0;
        colorChangersLength = colorChangers.Length;
        startColor = ColorManager.Instance.standardShaderAdjusters[10].color;
        // With glow and lastGlow both 0, Update skips recolouring until something changes glow, so
        // the start colour is applied directly here.
        lastGlow = 0f;
        UpdateColor(startColor);
    }

    void Update() {
        if (glow != lastGlow) {
            // Glow is halved before lerping: glow 1 gives a colour halfway to the accent and glow
            // 2 the full accent, because Color.Lerp clamps t at 1.
            UpdateColor(Color.Lerp(startColor, ColorManager.Instance.playerColors[player].CurrentProfile.accent, glow * 0.5f));
            lastGlow = glow;
        }
        if (!GameManager.Instance.Pause) {
            if (spinSpeed > 0) {
                eulerRotations = runeSpinner.localEulerAngles;
                // Adds spinSpeed × 0.2 degrees once per frame.
                eulerRotations.y += spinSpeed * 0.2f;
                runeSpinner.localEulerAngles = eulerRotations;
            }
            if (moving) {
                if (Time.time > runeStartDelay) {
                    currentLerpTime += Time.deltaTime;
                    // Clamps at the end so the last frame evaluates the curves at exactly t = 1,
                    // then stops the flight.
                    if (currentLerpTime > lerpTime) {
                        currentLerpTime = lerpTime;
                        moving = false;
                    }
                    float t = currentLerpTime / lerpTime;
                    if (!playedHitSound) {
                        // Arrival is judged by distance, not by t, so control can return before
                        // the flight's timer runs out; playedHitSound keeps this block to a single
                        // run.
                        if (Vector3.Distance(transform.position, runeTarget.transform.position) < 0.35f) {
                            PlayerManager.Instance.player[player].canControl = true;
                            checkpoint.MoveFinished();
                            myWaypoint.globals.walkable = true;
                            playedHitSound = true;
                            AudioManager.Instance.PlaySoundEffect(hitWallSound);
                        }
                    }
                    if (t > 0.65f) {
                        if (myButton.currentState != GroundButton.ButtonStates.inactive) {
                            myButton.SwitchButtonState(GroundButton.ButtonStates.inactive);
                        }
                    }
                    Vector3 p = new Vector3(0, 0, 0);
                    // Each curve value is a lerp fraction for one axis; Mathf.Lerp clamps it to
                    // 0..1, so curve overshoot is flattened.
                    p.x = Mathf.Lerp(startPosition.x, runeTarget.position.x, x.Evaluate(t));
                    p.y = Mathf.Lerp(startPosition.y, runeTarget.position.y, y.Evaluate(t));
                    p.z = Mathf.Lerp(startPosition.z, runeTarget.position.z, z.Evaluate(t));
                    transform.position = p;
                    transform.rotation = Quaternion.Lerp(startRotation, targetRotation, rotate.Evaluate(t));
                }
            }
        }
    }

    void UpdateColor(Color targetColor) {
        for (int i = 0; i < colorChangersLength; i++) {
            colorChangers[i].SetColor(targetColor);
        }
    }

    public void MoveRune() {
        PlayerManager.Instance.player[player].canControl = false;
        myWaypoint.globals.walkable = false;
        // Random delay of up to half a second, measured as an absolute Time.time.
        runeStartDelay = Time.time + Random.Range(0f, 0.5f);
        moving = true;
        currentLerpTime = 0f;
        startPosition = transform.position;
        // Duration is 2 seconds per unit of distance, capped at 1.2 × TimeToNext: a 3-unit flight
        // takes 6 s, or 4.8 s if TimeToNext is 4.
        lerpTime = Vector3.Distance(transform.position, runeTarget.transform.position) * 2;
        if (lerpTime > CameraPositionsManager.Instance.TimeToNext * 1.2f) {
            lerpTime = CameraPositionsManager.Instance.TimeToNext * 1.2f;
        }
        startRotation = transform.rotation;
        Quaternion rotationOffset = Quaternion.Euler(new Vector3(0, -90, 0));
        // Looks from the rune toward the target's x/z at a height 0.6 below the rune. It then
        // turns a further 90° about the rune's own y axis, because the inverse of a −90° yaw is
        // +90°.
        targetRotation = Quaternion.LookRotation(new Vector3(runeTarget.transform.position.x, transform.position.y - 0.6f, runeTarget.transform.position.z) - transform.position) * Quaternion.Inverse(rotationOffset);
    }
}
