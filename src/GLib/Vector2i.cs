/*
 * Holds integer tile positions and sizes that add, subtract and compare by value, plus a
 * fractional tile position that can be cut down to its tile.
 */
namespace GLib
{
    /// <summary>
    /// A tile position or size, compared by value; ZERO_VECTOR stands for "no tile".
    /// </summary>
    public struct Vector2i
    {
        public static readonly Vector2i ZERO_VECTOR = new Vector2i(0, 0);

        public int m_x;
        public int m_y;

        public Vector2i(int x, int y)
        {
            m_x = x;
            m_y = y;
        }

        public static Vector2i operator +(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.m_x + b.m_x, a.m_y + b.m_y);
        }

        public static Vector2i operator -(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.m_x - b.m_x, a.m_y - b.m_y);
        }

        public static bool operator ==(Vector2i a, Vector2i b)
        {
            return a.m_x == b.m_x && a.m_y == b.m_y;
        }

        public static bool operator !=(Vector2i a, Vector2i b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // The type test comes before the cast, so null or any other type gives false instead
            // of throwing.
            return obj is Vector2i && this == (Vector2i)obj;
        }

        public override int GetHashCode()
        {
            // Equal vectors hash the same: (1, 2) gives 7919 + 2 = 7921.
            return m_x * 7919 + m_y;
        }

        public override string ToString()
        {
            return "[" + m_x + ", " + m_y + "]";
        }
    }

    /// <summary>
    /// A position in tile units with a fraction.
    /// </summary>
    public struct Vector2f
    {
        public float m_x;
        public float m_y;

        public Vector2f(float x, float y)
        {
            m_x = x;
            m_y = y;
        }

        public Vector2i ToVector2i()
        {
            // The casts truncate toward zero instead of flooring, so (-0.5, 1.7) becomes (0, 1),
            // not (-1, 1).
            return new Vector2i((int)m_x, (int)m_y);
        }
    }
}
