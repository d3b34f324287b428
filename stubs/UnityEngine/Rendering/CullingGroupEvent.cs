// Stand-in for UnityEngine.CullingGroupEvent: one sphere's change of visibility or distance band.
namespace UnityEngine
{
    /// <summary>
    /// Holds no previous distance band, which Unity's CullingGroupEvent reports as
    /// previousDistance.
    /// </summary>
    public struct CullingGroupEvent
    {
        private readonly int m_Index;
        private readonly bool m_IsVisible;
        private readonly bool m_WasVisible;
        private readonly int m_CurrentDistance;

        internal CullingGroupEvent(int index, bool isVisible, bool wasVisible, int currentDistance)
        {
            m_Index = index;
            m_IsVisible = isVisible;
            m_WasVisible = wasVisible;
            m_CurrentDistance = currentDistance;
        }

        public int index => m_Index;
        public bool isVisible => m_IsVisible;
        public bool wasVisible => m_WasVisible;
        public bool hasBecomeVisible => m_IsVisible && !m_WasVisible;
        public bool hasBecomeInvisible => !m_IsVisible && m_WasVisible;
        public int currentDistance => m_CurrentDistance;
    }
}
