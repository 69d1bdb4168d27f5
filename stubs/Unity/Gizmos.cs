// Stand-in for Unity (UnityEngine): Gizmos; nothing is drawn (there is no renderer).
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
