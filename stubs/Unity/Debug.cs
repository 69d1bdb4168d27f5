// Stand-in for Unity (UnityEngine): Debug.Log to standard output; nothing is drawn.
namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
