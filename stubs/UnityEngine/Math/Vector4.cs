// Stand-in for Unity's UnityEngine.Vector4: not the engine; only the members this project calls.
using static System.FormattableString;

namespace UnityEngine
{
    public partial struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static implicit operator Vector4(Vector3 v) => new(v.x, v.y, v.z, 0);

        public override string ToString() => Invariant($"({x:F2}, {y:F2}, {z:F2}, {w:F2})");
    }
}
