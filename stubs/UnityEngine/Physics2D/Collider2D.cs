// Stand-in for Unity's 2D colliders and contacts (Collider2D, BoxCollider2D, Collision2D, ContactPoint2D): not the
// engine; only the members this project calls. Shapes are boxes aligned with the axes.
namespace UnityEngine
{
    public partial class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>The body on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();

        /// <summary>Half of the box in world units.</summary>
        internal virtual Vector2 extents => Vector2.zero;

        internal Vector2 center => transform.TransformPoint(offset);

        /// <summary>True when the boxes overlap; the point is the middle of the overlap.</summary>
        internal bool Overlap(Collider2D other, out Vector2 point)
        {
            Vector2 a = center, b = other.center, ea = extents, eb = other.extents;
            Vector2 min = new Vector2(Mathf.Max(a.x - ea.x, b.x - eb.x), Mathf.Max(a.y - ea.y, b.y - eb.y));
            Vector2 max = new Vector2(Mathf.Min(a.x + ea.x, b.x + eb.x), Mathf.Min(a.y + ea.y, b.y + eb.y));
            point = (min + max) * 0.5f;
            return min.x <= max.x && min.y <= max.y;
        }

        /// <summary>OnCollisionEnter2D to every script of this object, if it is still there.</summary>
        internal void SendCollision(Collider2D other, Vector2 point)
        {
            Collision2D collision = new Collision2D(other.gameObject, new ContactPoint2D(point));
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.isActiveAndEnabled && !behaviour.destroyed) Messages.Send(behaviour, "OnCollisionEnter2D", collision);
            }
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 extents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) * 0.5f;
            }
        }
    }

    public partial class Collision2D
    {
        private readonly ContactPoint2D contact;

        /// <summary>The other object of the contact.</summary>
        public GameObject gameObject { get; }

        internal Collision2D(GameObject gameObject, ContactPoint2D contact)
        {
            this.gameObject = gameObject;
            this.contact = contact;
        }

        public ContactPoint2D GetContact(int index) => contact;
    }

    public partial struct ContactPoint2D
    {
        public Vector2 point { get; }

        internal ContactPoint2D(Vector2 point) => this.point = point;
    }
}
