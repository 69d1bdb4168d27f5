// Stand-in for Unity (UnityEngine): Time, advanced by the host's frame steps.
namespace UnityEngine
{
    public class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad { get; private set; }
        public static float unscaledTime { get; private set; }
        internal static int frameCount { get; private set; }

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            unscaledTime += unscaledDelta;
            // Unlike Unity, there is no cap by maximumDeltaTime: any step size passes straight
            // through.
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void LevelLoaded() { timeSinceLevelLoad = 0f; }

        internal static void Reset()
        {
            deltaTime = time = timeSinceLevelLoad = unscaledTime = 0f;
            timeScale = 1f;
        }
    }
}
