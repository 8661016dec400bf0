/*
 * Maps a progress t to an eased value through a switch on CurveType. Types not listed, including
 * the Linear default used by Tweener, fall to the default and return t unchanged. The Back curves
 * share one overshoot constant, and JellyReverse mirrors Jelly about the midpoint.
 */
using System;

namespace alviRa.Unity.Tween
{
    /// <summary>
    /// Eased progress for each CurveType: t in [0, 1] gives 0 at 0 and 1 at 1.
    /// </summary>
    public static class TweenCurve
    {
        // Overshoot of the Back curves.
        private const float back = 1.70158f;

        public static float Evaluate(CurveType curveType, float t)
        {
            switch (curveType)
            {
                case CurveType.Jelly:
                    return Jelly(t);
                case CurveType.JellyReverse:
                    // Mirrors Jelly: at t = 0.25 it returns 1 - Jelly(0.75).
                    return 1 - Jelly(1 - t);
                case CurveType.InBack:
                    // Dips below 0 early: at t = 0.5 it gives 0.25 * (1.35079 - 1.70158), about
                    // -0.088.
                    return t * t * ((back + 1) * t - back);
                case CurveType.OutBack:
                    // Rises above 1 before settling, and returns exactly 1 at t = 1.
                    return 1 + (t - 1) * (t - 1) * ((back + 1) * (t - 1) + back);
                case CurveType.InSine:
                    return 1 - MathF.Cos(t * MathF.PI / 2);
                case CurveType.OutSine:
                    return MathF.Sin(t * MathF.PI / 2);
                case CurveType.InCubic:
                    return t * t * t;
                case CurveType.OutCubic:
                    return 1 - (1 - t) * (1 - t) * (1 - t);
                case CurveType.OutCirc:
                    // A quarter circle; for t in [0, 1] the square root's argument stays between 0
                    // and 1.
                    return MathF.Sqrt(1 - (t - 1) * (t - 1));
                case CurveType.InQuart:
                    return t * t * t * t;
                default:
                    return t;
            }
        }

        /// <summary>
        /// Springs past 1 and wobbles back to rest, like jelly.
        /// </summary>
        private static float Jelly(float t)
        {
            // The ends are fixed here because the formula at t = 1 is only near 1. This also holds
            // t outside the range at 0 or 1.
            if (t <= 0 || t >= 1)
            {
                return t <= 0 ? 0 : 1;
            }

            // A sine whose wobble shrinks by 2^(-10t), with a period of 0.3 in t; at t = 0 the
            // sine is -1, giving 0.
            return MathF.Pow(2, -10 * t) * MathF.Sin((10 * t - 0.75f) * MathF.PI * 2 / 3) + 1;
        }
    }
}
