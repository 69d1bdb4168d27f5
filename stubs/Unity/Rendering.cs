// Stand-in for Unity (UnityEngine): rendering data (materials, renderers, particles, meshes, sprites, textures, fonts), stored only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }

    public class Texture : Object
    {
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Font : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        // Host-side: Unity makes materials from shaders; here a host makes an empty one.
        public Material() { }

        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
        }

        /// <summary>
        /// True only for names already given a value through SetColor, SetFloat or SetTexture.
        /// Unity's HasProperty instead reports whether the material's shader declares the property,
        /// set or not.
        /// </summary>
        public bool HasProperty(string name)
        {
            return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name);
        }

        public Color GetColor(string name) { return m_Colors.TryGetValue(name, out Color c) ? c : default(Color); }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }

        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float f) ? f : 0f; }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        // Host-side: reads back a texture set with SetTexture.
        internal Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out Texture t) ? t : null; }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        // The per-renderer copy made by reading `material`. m_Self tells a copy made by Instantiate
        // (which copies these fields) from the renderer that made the instance.
        [EngineState] Material m_Instance;
        [EngineState] Renderer m_Self;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        // The first read copies sharedMaterial (or makes a new material) and uses the copy from then on.
        public Material material
        {
            get
            {
                Material current = sharedMaterial;
                if (ReferenceEquals(m_Self, this) && current != null && ReferenceEquals(current, m_Instance))
                    return current;
                m_Instance = current == null ? new Material() : new Material(current);
                m_Self = this;
                sharedMaterial = m_Instance;
                return m_Instance;
            }
            set
            {
                sharedMaterial = value;
                m_Instance = value;
                m_Self = this;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        Gradient m_Gradient = new Gradient();

        // Positions grow as they are set; an unset index reads as zero.
        public void SetPosition(int index, Vector3 position)
        {
            // Unity logs an error for any index outside 0 to positionCount - 1. This stub has no
            // positionCount: it ignores a negative index silently and pads a larger one with zero
            // vectors.
            if (index < 0)
                return;
            while (m_Positions.Count <= index)
                m_Positions.Add(Vector3.zero);
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return index >= 0 && index < m_Positions.Count ? m_Positions[index] : Vector3.zero;
        }

        // Kept as a copy, as Unity's renderer does; the getter gives a copy too.
        public Gradient colorGradient
        {
            get { return Copy(m_Gradient); }
            set { m_Gradient = value == null ? new Gradient() : Copy(value); }
        }

        // The start and end colours are the gradient's ends, as in Unity; setting one makes a
        // two-key gradient between them.
        public Color startColor
        {
            get { return m_Gradient.Evaluate(0f); }
            set { m_Gradient = TwoKey(value, endColor); }
        }

        public Color endColor
        {
            get { return m_Gradient.Evaluate(1f); }
            set { m_Gradient = TwoKey(startColor, value); }
        }

        static Gradient Copy(Gradient g)
        {
            var copy = new Gradient();
            copy.SetKeys(g.colorKeys, g.alphaKeys);
            return copy;
        }

        static Gradient TwoKey(Color start, Color end)
        {
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
            return g;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Color[] m_Colors = new Color[0];

        // Both arrays are handed out and taken in as copies, as Unity's are.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            // Any length is taken. Unity rejects, with a logged error, a colours array whose
            // length differs from the vertex count.
            set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        internal Mesh Copy()
        {
            return new Mesh { name = name + " Instance", m_Vertices = m_Vertices, m_Colors = m_Colors };
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        // As with Renderer.material: the first read gives this filter its own copy of the assigned mesh.
        [EngineState] Mesh m_Instance;
        [EngineState] MeshFilter m_Self;

        public Mesh mesh
        {
            get
            {
                if (ReferenceEquals(m_Self, this) && m_Mesh != null && ReferenceEquals(m_Mesh, m_Instance))
                    return m_Mesh;
                m_Instance = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                m_Self = this;
                m_Mesh = m_Instance;
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    public sealed class ParticleSystem : Component
    {
        // The modules' values live here; the module structs read and write through to them.
        internal bool m_EmissionEnabled = true;
        internal float m_RateOverTime = 10f;
        internal float m_ShapeLength = 5f;
        internal bool m_ColorOverLifetimeEnabled;
        internal Color m_ColorOverLifetime = Color.white;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled
            {
                get { return m_System != null && m_System.m_EmissionEnabled; }
                set { if (m_System != null) m_System.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_System == null ? default(MinMaxCurve) : m_System.m_RateOverTime; }
                // Only the constant is stored. Unity's MinMaxCurve also carries a mode, curves and
                // a two-constant range, and this stub has none of them.
                set { if (m_System != null) m_System.m_RateOverTime = value.constant; }
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system) { m_System = system; }

            public float length
            {
                get { return m_System == null ? 0f : m_System.m_ShapeLength; }
                set { if (m_System != null) m_System.m_ShapeLength = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;

            internal ColorOverLifetimeModule(ParticleSystem system) { m_System = system; }

            public bool enabled
            {
                get { return m_System != null && m_System.m_ColorOverLifetimeEnabled; }
                set { if (m_System != null) m_System.m_ColorOverLifetimeEnabled = value; }
            }

            public MinMaxGradient color
            {
                get { return m_System == null ? default(MinMaxGradient) : m_System.m_ColorOverLifetime; }
                set { if (m_System != null) m_System.m_ColorOverLifetime = value.color; }
            }
        }

        public struct MinMaxCurve
        {
            readonly float m_Constant;

            MinMaxCurve(float constant) { m_Constant = constant; }

            public float constant { get { return m_Constant; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>
        /// Holds one colour only and exposes it internally. Unity's MinMaxGradient also has
        /// gradient modes and a public color property.
        /// </summary>
        public struct MinMaxGradient
        {
            readonly Color m_Color;

            MinMaxGradient(Color color) { m_Color = color; }

            internal Color color { get { return m_Color; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }
}
