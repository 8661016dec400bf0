// Stand-in for Unity's UnityEngine.Rect: not the engine; only the members this project calls.
using static System.FormattableString;

namespace UnityEngine
{
    public partial struct Rect
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 min => new(x, y);
        public Vector2 max => new(x + width, y + height);
        public Vector2 center => new(x + width / 2, y + height / 2);
        public Vector2 size => new(width, height);

        // Lower edges inside, upper edges outside.
        public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;

        public override string ToString() => Invariant($"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})");
    }
}
