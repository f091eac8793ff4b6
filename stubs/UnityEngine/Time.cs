// Stand-in for UnityEngine.Time: follows EngineLoop.Step; inside FixedUpdate time and deltaTime are the fixed ones.
namespace UnityEngine
{
    public static class Time
    {
        static double m_Time, m_Unscaled, m_FixedTime;
        static float m_DeltaTime, m_UnscaledDeltaTime;
        static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float time => inFixedStep ? (float)m_FixedTime : (float)m_Time;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : m_DeltaTime;
        public static float unscaledDeltaTime => m_UnscaledDeltaTime;
        public static float fixedTime => (float)m_FixedTime;
        public static float realtimeSinceStartup => (float)m_Unscaled;

        internal static void Advance(float dt)
        {
            frameCount++;
            m_UnscaledDeltaTime = dt;
            m_Unscaled += dt;
            m_DeltaTime = dt * timeScale;
            m_Time += m_DeltaTime;
        }

        // Moves fixed time on by one fixed step while it stays behind the frame's time.
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || m_FixedTime + fixedDeltaTime > m_Time + 1e-6) return false;
            m_FixedTime += fixedDeltaTime;
            inFixedStep = true;
            return true;
        }

        internal static void EndFixedSteps() { inFixedStep = false; }
    }
}
