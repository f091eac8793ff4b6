// Stand-in for UnityEngine.Color (Unity 2018/2019): RGBA in 0 to 1.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);

        public static Color LerpUnclamped(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        // Hue, saturation and value in 0 to 1 to an opaque colour.
        public static Color HSVToRGB(float H, float S, float V)
        {
            if (S == 0f) return new Color(V, V, V);
            if (V == 0f) return black;
            float h = H * 6f;
            int sector = (int)Math.Floor(h);
            float t = h - sector;
            float p = V * (1f - S), q = V * (1f - S * t), u = V * (1f - S * (1f - t));
            Color c;
            switch (sector)
            {
                case 1: c = new Color(q, V, p); break;
                case 2: c = new Color(p, V, u); break;
                case 3: c = new Color(p, q, V); break;
                case 4: c = new Color(u, p, V); break;
                case 5: case -1: c = new Color(V, p, q); break;
                default: c = new Color(V, u, p); break;
            }
            // Unity's three-argument HSVToRGB does not clamp, so a V above 1 gives channels above
            // 1 there. Here each channel is cut to the 0 to 1 range.
            return new Color(Mathf.Clamp01(c.r), Mathf.Clamp01(c.g), Mathf.Clamp01(c.b));
        }

        // Equal when closer than 1e-5 as a 4-vector, as in Unity.
        public static bool operator ==(Color lhs, Color rhs)
        {
            float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }

        public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

        public override bool Equals(object other)
        {
            return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }

        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}
