/*
 * Projectile helpers under constant gravity: rigidbody kinetic energy, sampled points along a
 * ballistic arc, and the launch velocity that hits a target after a set time. Both parabola
 * overloads evaluate p + v·t + g·t²/2; CalculateVelocity inverts that formula.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alviRa.Unity.Physics
{
    public static class PhysicalUtility
    {
        /// <summary>
        /// 刚体的动能
        /// </summary>
        public static float CalculateKineticEnergy(Rigidbody rigidbody) => rigidbody.mass * rigidbody.velocity.sqrMagnitude * 0.5f;

        public static Vector3[] CalculateParabola(Vector3 position, Vector3 velocity, Vector3 gravity, int sampleNumber, float sampleDuration)
        {
            // Samples cover t = 0 up to sampleDuration − timeStep, not the endpoint; e.g. 4
            // samples over 2 s give times 0, 0.5, 1, 1.5.
            float timeStep = sampleDuration / sampleNumber;
            Vector3[] result = new Vector3[sampleNumber];
            for (int i = 0; i < sampleNumber; i++)
            {
                float time = timeStep * i;
                float timeSqrHalf = time * time / 2;
                result[i] = new Vector3(
                    position.x + velocity.x * time + gravity.x * timeSqrHalf,
                    position.y + velocity.y * time + gravity.y * timeSqrHalf,
                    position.z + velocity.z * time + gravity.z * timeSqrHalf
                );
            }
            return result;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so earlier contents stay in front of
        /// the new points.
        /// </summary>
        public static void CalculateParabola(Vector3 position, Vector3 velocity, Vector3 gravity, int sampleNumber, float sampleDuration, List<Vector3> result)
        {
            float timeStep = sampleDuration / sampleNumber;
            for (int i = 0; i < sampleNumber; i++)
            {
                float time = timeStep * i;
                float timeSqrHalf = time * time / 2;
                result.Add(new Vector3(
                    position.x + velocity.x * time + gravity.x * timeSqrHalf,
                    position.y + velocity.y * time + gravity.y * timeSqrHalf,
                    position.z + velocity.z * time + gravity.z * timeSqrHalf
                ));
            }
        }

        public static Vector3 CalculateVelocity(Vector3 start, Vector3 end, float duration, Vector3 gravity)
        {
            var velocity = (end - start) / duration;
            float halfDuration = duration * 0.5f;
            // Solves end = start + v·T + g·T²/2 for v; e.g. equal heights, T = 2, g.y = −9.81
            // gives v.y = 9.81.
            velocity -= new Vector3(gravity.x * halfDuration, gravity.y * halfDuration, gravity.z * halfDuration);
            return velocity;
        }
    }
}
