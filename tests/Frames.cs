using System;
using UnityEngine;

namespace Tests
{
    /// <summary>Drives the stand-in engine's frame loop.</summary>
    public static class Frames
    {
        public static void Run(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++) StandIn.Step(deltaTime);
        }

        /// <summary>Steps frames until the condition holds; fails after the given seconds of frames.</summary>
        public static void Until(Func<bool> condition, float seconds = 30f, float deltaTime = 0.05f)
        {
            for (float t = 0f; !condition(); t += deltaTime)
            {
                if (t > seconds) throw new TimeoutException("condition not reached in " + seconds + " s of frames");
                StandIn.Step(deltaTime);
            }
        }
    }
}
