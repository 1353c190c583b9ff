// Stand-in for the Unity engine: UnityEngine.RectOffset.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RectOffset also offers horizontal and vertical sums and Add and Remove, which this
    /// stub lacks.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        private int m_Left;
        private int m_Right;
        private int m_Top;
        private int m_Bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.m_Left = left;
            this.m_Right = right;
            this.m_Top = top;
            this.m_Bottom = bottom;
        }

        public int left
        {
            get { return this.m_Left; }
            set { this.m_Left = value; }
        }

        public int right
        {
            get { return this.m_Right; }
            set { this.m_Right = value; }
        }

        public int top
        {
            get { return this.m_Top; }
            set { this.m_Top = value; }
        }

        public int bottom
        {
            get { return this.m_Bottom; }
            set { this.m_Bottom = value; }
        }
    }
}
