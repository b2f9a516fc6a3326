// Stand-in for UnityEngine.Time (Unity engine): follows the stand-in's frame loop.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Equals unscaledTime here, while in Unity it keeps advancing within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => time;
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; internal set; }
    }
}
