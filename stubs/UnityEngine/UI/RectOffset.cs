// Stand-in for UnityEngine.RectOffset: padding on the four sides of a rect.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's RectOffset, this has no right property.
    /// </summary>
    [System.Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }

        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }
}
