// Stand-in for the Unity engine: Time, advanced by Engine.Frame.
namespace UnityEngine
{
    public static class Time
    {
        // Scaled; inside FixedUpdate it is the fixed step.
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = 0;
            unscaledDeltaTime = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            time = 0;
            unscaledTime = 0;
            realtimeSinceStartup = 0;
            timeSinceLevelLoad = 0;
            frameCount = 0;
        }
    }
}
