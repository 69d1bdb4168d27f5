// Stand-in for Unity (UnityEngine): the Rect value type. Written for this project; not Unity's code.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        private float m_Width;

        internal Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            m_Width = width;
            this.height = height;
        }

        public float width
        {
            get => m_Width;
            set => m_Width = value;
        }

        // Helpers for the rest of the stand-in.
        internal float x { get; set; }
        internal float y { get; set; }
        internal float height { get; set; }

        public override bool Equals(object obj) =>
            obj is Rect r && x.Equals(r.x) && y.Equals(r.y) && width.Equals(r.width) && height.Equals(r.height);
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture,
            "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
}
