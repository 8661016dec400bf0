/*
 * A sphere value with a center and radius, plus a test for whether a point lies strictly inside
 * it.
 */
using UnityEngine;

namespace alviRa.Unity.Geometry {
    /// <summary>
    /// 球体
    /// </summary>
    public struct Sphere {
        public float radius { get; set; }
        public Vector3 center { get; set; }
        public Sphere(Vector3 center, float radius) {
            this.center = center;
            this.radius = radius;
        }
        /// <summary>
        /// A point exactly on the surface is not contained.
        /// </summary>
        public bool Contains(Vector3 position) => Vector3.Distance(center, position) < radius;
    }
}
