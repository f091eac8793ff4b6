// Stand-in for UnityEngine.Rect (Unity 2018/2019): x, y, width, height.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Rect also has xMin, xMax, yMin, yMax, Contains and Overlaps, which this stub lacks.
    /// </summary>
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Vector2 position => new Vector2(x, y);
        public Vector2 size => new Vector2(width, height);
        public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
        }

        public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

        public override bool Equals(object other) { return other is Rect r && this == r; }

        public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
    }
}
