/*
 * Extension methods that move a Transform in world space, either along a straight line between two
 * points or along a single axis. Each public method starts an iterator on CoroutineStarter and
 * wraps the result in a Tweener. Every one of them passes timeScale as false or, for the x move,
 * uses Time.deltaTime directly. The iterators write the position once per frame, stop if the
 * Transform is destroyed after a wait, and snap to the end value when the duration has elapsed.
 */
using System.Collections;
using UnityEngine;

namespace alviRa.Unity.Tween
{
    public static class TweenTransform
    {
        #region Translate

        /// <summary>
        ///     移动到目标点
        /// </summary>
        public static Tweener DoMove(this Transform self, Vector3 startPosition, Vector3 endPosition, float duration,
            CurveType curveType)
        {
            // This always runs on unscaled time, because timeScale is passed as false.
            return new Tweener(CoroutineStarter.Start(DoMoveProcess(self, startPosition, endPosition, duration, false,
                curveType)));
        }

        /// <summary>
        ///     移动到目标点
        /// </summary>
        public static Tweener DoMoveTo(this Transform self, Vector3 endPosition, float duration)
        {
            // The start is the world position at call time, and the tween uses the default curve
            // on unscaled time.
            return new Tweener(CoroutineStarter.Start(DoMoveProcess(self, self.position, endPosition, duration,
                false, Tweener.defaultCurveType)));
        }

        /// <summary>
        ///     Y轴移动到end位置
        /// </summary>
        public static Tweener DoMoveYTo(this Transform self, float end, float duration)
        {
            return DoMoveYTo(self, end, duration, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     Y轴移动到end位置
        /// </summary>
        public static Tweener DoMoveYTo(this Transform self, float end, float duration, CurveType curveType)
        {
            // The start is the current world y at call time, and the tween always runs on unscaled
            // time.
            return new Tweener(CoroutineStarter.Start(DoMoveYProcess(self, self.position.y, end, duration,
                false, curveType)));
        }

        /// <summary>
        ///     移动到X轴
        /// </summary>
        public static Tweener DoMoveX(this Transform self, float endValue, float duration)
        {
            // The x move takes no curve or timeScale argument; its iterator interpolates linearly
            // on scaled time.
            return new Tweener(CoroutineStarter.Start(DoMoveXProcess(self, self.position.x, endValue, duration)));
        }

        /// <summary>
        ///     移动到X轴
        /// </summary>
        public static Tweener DoMoveX(this Transform self, float startValue, float endValue, float duration)
        {
            return new Tweener(CoroutineStarter.Start(DoMoveXProcess(self, startValue, endValue, duration)));
        }

        #endregion

        #region Internal

        internal static IEnumerator DoMoveYProcess(Transform transform, float start, float end, float duration,
            bool timeScale, CurveType curveType)
        {
            if (!transform)
            {
                yield break;
            }

            // The value that GetXZ returns from the start position is reused unchanged on every
            // frame, together with the tweened y.
            var currentPos2D = transform.position.GetXZ();

            var time = 0f;
            var length = end - start;

            while (time < duration)
            {
                // Each frame, the current y is computed from the curve and handed to XZFromVector2
                // along with the captured value.
                transform.position = Vector3Factory.XZFromVector2(currentPos2D,
                    start + length * TweenCurve.Evaluate(curveType, time / duration));
                yield return null;
                if (!transform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            transform.position = Vector3Factory.XZFromVector2(currentPos2D, end);
        }

        internal static IEnumerator DoMoveProcess(Transform transform, Vector3 start, Vector3 end, float duration,
            bool timeScale, CurveType curveType)
        {
            var time = 0f;
            // The move is expressed as a unit direction times a distance. For example, start (0,
            // 0, 0) and end (0, 3, 4) give distance 5, so a curve value of 0.5 places the
            // Transform at (0, 1.5, 2).
            var length = end - start;
            // If start equals end, Unity's normalized returns the zero vector, so the Transform
            // stays at start until the final assignment.
            var direction = length.normalized;
            float distance = length.magnitude;

            while (time < duration)
            {
                transform.position = start + distance * TweenCurve.Evaluate(curveType, time / duration) * direction;
                yield return null;
                if (!transform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // The final assignment writes end exactly after the loop.
            transform.position = end;
        }

        internal static IEnumerator DoMoveXProcess(Transform transform, float start, float end, float duration)
        {
            // y and z are fixed from the world position at the start, so only x changes while the
            // tween runs.
            var position = transform.position;
            var fixedY = position.y;
            var fixedZ = position.z;
            // The frame time is added after each frame's body has run, using scaled
            // Time.deltaTime. A duration of zero or less skips the loop entirely.
            for (var time = 0f;
                time < duration;
                time += Time.deltaTime)
            {
                // The fraction time/duration is passed straight to Math.Lerp with no curve
                // applied.
                transform.position = new Vector3(Math.Lerp(start, end, time / duration), fixedY,
                    fixedZ);
                yield return null;
                if (!transform)
                {
                    yield break;
                }
            }

            // This writes the exact end x together with the captured y and z.
            transform.position = new Vector3(end, fixedY, fixedZ);
        }

        #endregion
    }
}
