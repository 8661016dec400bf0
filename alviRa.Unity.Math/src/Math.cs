/*
 * Static float and int helpers; the trigonometry takes degrees through a fixed degree-to-radian
 * factor.
 */
using System;

namespace alviRa.Unity {
    /// <summary>
    /// 数学工具，角度以度为单位
    /// </summary>
    public static class Math {
        private const float deg2Rad = MathF.PI / 180f;
        /// <summary>
        /// 90 becomes PI/2 in float, so CosDeg(90) comes out near zero rather than exactly zero.
        /// </summary>
        public static float CosDeg(float degree) => MathF.Cos(degree * deg2Rad);
        public static float SinDeg(float degree) => MathF.Sin(degree * deg2Rad);
        /// <summary>
        /// t is not clamped.
        /// </summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * t;
        /// <summary>
        /// Any value below min returns min before max is checked.
        /// </summary>
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Abs(float value) => MathF.Abs(value);
    }
}
