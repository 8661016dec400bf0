// Stand-in for Unity's UnityEngine.Vector2Int: not the engine; only the members this project calls.
namespace UnityEngine
{
    public partial struct Vector2Int : System.IEquatable<Vector2Int>
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);

        public bool Equals(Vector2Int other) => this == other;
        public override bool Equals(object other) => other is Vector2Int v && this == v;
        public override int GetHashCode() => System.HashCode.Combine(x, y);
        public override string ToString() => System.FormattableString.Invariant($"({x}, {y})");
    }
}
