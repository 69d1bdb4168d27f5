/*
 * Tints every renderable it finds on the same object with one colour passed to SetColor: mesh
 * vertex colours, a particle system's colour over lifetime, or a line renderer's gradient. Awake
 * registers the component with ColorManager when AutoUpdateColor is on, so ColorManager.Instance
 * must already exist at that point. Awake also caches the mesh and a colour buffer sized to its
 * vertices, can swap in the manager's simple material, and turns on the particle colour module.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ChangeVertexColors : MonoBehaviour
{
    bool initialized;

    [SerializeField]
    bool applySimpleMaterial = true;

    Mesh mesh;
    int vertexCount;
    Vector3[] vertices;
    Color[] colors;

    [Tooltip("Turn this off if you want to manually override vertex colors")]
    public bool AutoUpdateColor = true;
    public ColorManager.ColorOptions MatchColor;

    public bool FadeWhenUnselected = true;   
    [ShowIf("FadeWhenUnselected", true)]
    [Indent(1)]
    public float MaxFade = 0.2f;

    [Range(0f, 3f)]
    [OnValueChanged("UpdatePreviewMaterial")]
    public int Player = 1;

    ParticleSystem particles;
    ParticleSystem.ColorOverLifetimeModule particleColors;

    LineRenderer rend;
    Gradient gradient;

    // Use this for initialization
    void Awake()
    {
        // Registration happens only here, so changing AutoUpdateColor after Awake neither adds nor
        // removes the component.
        if (AutoUpdateColor)
        {
            ColorManager.Instance.ChangeColorItems.Add(this);            
        }

        if (GetComponent<MeshFilter>() != null)
        {
            // Reading MeshFilter.mesh gives this object its own mesh instance, so the vertex
            // colours written later do not change other objects that share the asset.
            mesh = GetComponent<MeshFilter>().mesh;
            Vector3[] meshVertices = mesh.vertices;
            vertexCount = meshVertices.Length;
            // Mesh.colors needs one colour per vertex, so the buffer is sized once from the vertex
            // count and reused on each SetColor.
            colors = new Color[vertexCount];

            if (applySimpleMaterial)
            {
                GetComponent<MeshRenderer>().sharedMaterial = ColorManager.Instance.simpleColorMaterial;
            }
        }

        if (GetComponent<ParticleSystem>() != null)
        {
            particles = GetComponent<ParticleSystem>();
            // The module is a handle; setting enabled or color on it writes through to the
            // particle system.
            particleColors = particles.colorOverLifetime;
            particleColors.enabled = true;
        }

        if (GetComponent<LineRenderer>() != null)
        {
            rend = GetComponent<LineRenderer>();
            gradient = new Gradient();
            
        }
    }

    public void SetColor(Color targetColor)
    {
        if (mesh != null)
        {
            for (int t = 0; t < vertexCount; t++)
            {
                colors[t] = targetColor;
            }

            mesh.colors = colors;
        }

        if (particles != null)
        {
            particleColors.color = targetColor;
        }

        if (rend != null)
        {
            // The line is black and transparent at both ends and reaches the target colour at half
            // opacity in the middle, so it fades out toward each end.
            gradient.SetKeys(
                new GradientColorKey[] { new GradientColorKey(Color.black, 0.0f), new GradientColorKey(targetColor, 0.5f), new GradientColorKey(Color.black, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(0.0f, 0.0f), new GradientAlphaKey(0.5f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) });
            rend.colorGradient = gradient;
        }
    }

}
