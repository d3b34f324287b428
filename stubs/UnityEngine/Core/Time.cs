// Stand-in for UnityEngine.Time and Application: clocks advanced by the host's frame step, play state, data path.
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            timeScale = 1f;
        }
    }

    public static class Application
    {
        /// <summary>True while the host runs the game; the host may set it false to act as the editor.</summary>
        public static bool isPlaying { get; set; } = true;

        /// <summary>A folder the host sets; by default one under the system's temp path.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "MelvaTor");
    }
}
