/*
 * Spins a transform about its local z axis and fades a LineRenderer through a colour gradient.
 * Public fields are meant to be driven by an animator. Start builds a two-key colour gradient and
 * four alpha keys that are all zero, so the line starts invisible. While updateTransparency is
 * set, Update copies the first three alpha keys from the fields each frame. The fourth key always
 * stays at alpha 0 at time 1.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class WaterSpinner : MonoBehaviour {
    [Header("Dragged Connections")]
    [SerializeField] private Transform spinTransform;
    [SerializeField] private LineRenderer lineRenderer;
    [Header("Animator Controlled")]
    public bool spin;
    public float spinMultiplier;
    public bool updateTransparency;
    [Indent(1)] public float transparency0_Time;
    [Indent(1)] public float transparency0_Alpha;
    /// <summary>
    /// Defaults match the key times Start writes, so turning on updateTransparency alone doesn't
    /// move keys 1 and 2.
    /// </summary>
    [Indent(1)] public float transparency1_Time = 0.01f;
    [Indent(1)] public float transparency1_Alpha;
    [Indent(1)] public float transparency2_Time = 0.01f;
    [Indent(1)] public float transparency2_Alpha;
    [Header("Line Renderer Stuff")]
    [SerializeField] private Color startColor;
    [SerializeField] private Color endColor;
    private Gradient g;
    private GradientColorKey[] gck;
    private GradientAlphaKey[] gak;

    void Start() {
        g = new Gradient();
        gck = new GradientColorKey[2];
        gck[0].color = startColor;
        gck[0].time = 0f;
        gck[1].color = endColor;
        gck[1].time = 1f;
        gak = new GradientAlphaKey[4];
        gak[0].alpha = 0;
        gak[0].time = 0.00f;
        gak[1].alpha = 0;
        gak[1].time = 0.01f;
        gak[2].alpha = 0;
        gak[2].time = 0.02f;
        gak[3].alpha = 0;
        gak[3].time = 1.00f;
        g.SetKeys(gck, gak);
        lineRenderer.colorGradient = g;
    }

    void Update() {
        if (spin) {
            // spinMultiplier is in degrees per second.
            spinTransform.localEulerAngles = spinTransform.localEulerAngles + new Vector3(0f, 0f, Time.deltaTime * spinMultiplier);
        }
        if (updateTransparency) {
            gak[0].alpha = transparency0_Alpha;
            gak[0].time = transparency0_Time;
            gak[1].alpha = transparency1_Alpha;
            gak[1].time = transparency1_Time;
            gak[2].alpha = transparency2_Alpha;
            gak[2].time = transparency2_Time;
            // The gradient is reassigned after SetKeys so the renderer applies the new keys.
            g.SetKeys(gck, gak);
            lineRenderer.colorGradient = g;
        }
    }
}
