// Stand-in for Unity's 2D physics bodies (Rigidbody2D, Physics2D): not the engine; only the members this project
// calls. Bodies move by their velocity (and gravity, scaled by gravityScale) in each fixed step; contacts are
// reported (Collider2D.cs), not resolved: bodies are not pushed apart. What a player would see is printed: once
// a second where the moving bodies are, and each contact as it begins.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        private static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static float sinceShown;

        /// <summary>One fixed step: moves the bodies, then sends OnCollisionEnter2D for the contacts that began.</summary>
        internal static void Simulate(float deltaTime)
        {
            List<Collider2D> colliders = new List<Collider2D>();
            List<Rigidbody2D> moving = new List<Rigidbody2D>();
            foreach (GameObject go in GameObject.sceneObjects.ToArray())
            {
                if (!go.live) continue;
                foreach (Component component in go.components)
                {
                    if (component is Rigidbody2D body && !body.destroyed)
                    {
                        body.Move(deltaTime);
                        if (body.velocity != Vector2.zero) moving.Add(body);
                    }
                    if (component is Collider2D collider && collider.enabled && !collider.destroyed) colliders.Add(collider);
                }
            }
            if ((sinceShown += deltaTime) >= 1f && moving.Count > 0)
            {
                sinceShown = 0f;
                Console.WriteLine("Physics2D: " + string.Join(", ", moving.Select(b => b.name + " at " + b.position)));
            }

            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D, Vector2)> began = new List<(Collider2D, Collider2D, Vector2)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    // Two colliders without a body, or on one body, never touch.
                    if ((bodyA == null && bodyB == null) || bodyA == bodyB) continue;
                    if (!a.Overlap(b, out Vector2 point)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) began.Add((a, b, point));
                }
            }
            touching.Clear();
            touching.UnionWith(now);

            foreach ((Collider2D a, Collider2D b, Vector2 point) in began)
            {
                Console.WriteLine($"Physics2D: {a.name} touches {b.name} at {point}");
                a.SendCollision(b, point);
                b.SendCollision(a, point);
            }
        }
    }

    public sealed partial class Rigidbody2D : Component
    {
        static Rigidbody2D() => StandIn.onFixedStep += Physics2D.Simulate;

        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;

        /// <summary>The body's place is its object's place.</summary>
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        internal void Move(float deltaTime)
        {
            velocity += Physics2D.gravity * gravityScale * deltaTime;
            position += velocity * deltaTime;
        }
    }
}
