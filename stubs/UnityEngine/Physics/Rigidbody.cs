// Stand-in for Unity's UnityEngine.Rigidbody: not the engine; only the members this project calls (plain state,
// no 3D simulation).
namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
    }
}
