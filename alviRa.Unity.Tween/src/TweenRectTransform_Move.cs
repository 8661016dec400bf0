/*
 * Extension methods that move a RectTransform through its anchoredPosition, on both axes or on one
 * axis only. Overloads take either an explicit start and end, a delta from the current position,
 * or just an end measured from the current position. The missing arguments default to unscaled
 * time and Tweener.defaultCurveType. All of them end in one of three full overloads, which start
 * an iterator on CoroutineStarter and wrap it in a Tweener. The single-axis iterators capture the
 * other axis once at the start and rewrite it every frame. Each iterator stops when the
 * RectTransform is destroyed, and otherwise snaps to the end value at the finish.
 */
using System.Collections;
using UnityEngine;

namespace alviRa.Unity.Tween
{
    /// <summary>
    ///     补间动画和动画过渡
    /// </summary>
    public static class TweenRectTransform_Move
    {
        #region Move

        /// <summary>
        ///     通过ArchoredPosition移动到指定点
        /// </summary>
        public static Tweener DoMoveAnchor(this RectTransform self, Vector2 start, Vector2 end, float duration)
        {
            // timeScale defaults to false here, so the move runs on Time.unscaledDeltaTime.
            return DoMoveAnchor(self, start, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     通过ArchoredPosition移动到指定点
        /// </summary>
        public static Tweener DoMoveAnchor(this RectTransform self, Vector2 start, Vector2 end, float duration,
            bool timeScale, CurveType curveType)
        {
            // Passing timeScale true makes the move follow Time.timeScale through Time.deltaTime.
            return new Tweener(CoroutineStarter.Start(DoMoveAnchorProcess(self, start, end, duration, timeScale,
                curveType)));
        }

        /// <summary>
        ///     X轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorX(this RectTransform self, float delta, float duration)
        {
            // This forwards to the delta-plus-curve overload, not to the start/end form, so delta
            // keeps its meaning.
            return DoMoveAnchorX(self, delta, duration, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     X轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorX(this RectTransform self, float delta, float duration, CurveType curveType)
        {
            // The delta becomes an absolute range from the current x at call time. For example, x
            // = 100 with delta -30 tweens x from 100 to 70.
            return DoMoveAnchorX(self, self.anchoredPosition.x, self.anchoredPosition.x + delta, duration, curveType);
        }

        /// <summary>
        ///     X轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorX(this RectTransform self, float start, float end, float duration)
        {
            // Here start and end are absolute x values, even though the summary speaks of a delta.
            return DoMoveAnchorX(self, start, end, duration, false);
        }

        /// <summary>
        ///     X轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorX(this RectTransform self, float start, float end, float duration,
            bool timeScale)
        {
            return DoMoveAnchorX(self, start, end, duration, timeScale, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     X轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorX(this RectTransform self, float start, float end, float duration,
            CurveType curveType)
        {
            return DoMoveAnchorX(self, start, end, duration, false, curveType);
        }

        /// <summary>
        ///     X轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorX(this RectTransform self, float start, float end, float duration,
            bool timeScale,
            CurveType curveType)
        {
            return new Tweener(CoroutineStarter.Start(DoMoveAnchorXProcess(self, start, end, duration, timeScale,
                curveType)));
        }

        /// <summary>
        ///     Y轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorY(this RectTransform self, float delta, float duration)
        {
            // The delta becomes absolute start and end y values and goes to the start/end
            // overload, so the default curve and unscaled time apply. For example, y = 40 with
            // delta 10 tweens y from 40 to 50.
            return DoMoveAnchorY(self, self.anchoredPosition.y, self.anchoredPosition.y + delta, duration);
        }

        /// <summary>
        ///     Y轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorY(this RectTransform self, float delta, float duration, CurveType curveType)
        {
            return DoMoveAnchorY(self, self.anchoredPosition.y, self.anchoredPosition.y + delta, duration, curveType);
        }

        /// <summary>
        ///     Y轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorY(this RectTransform self, float start, float end, float duration)
        {
            // Here start and end are absolute y values; no delta is applied.
            return DoMoveAnchorY(self, start, end, duration, false);
        }

        /// <summary>
        ///     Y轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorY(this RectTransform self, float start, float end, float duration,
            bool timeScale)
        {
            return DoMoveAnchorY(self, start, end, duration, timeScale, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     Y轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorY(this RectTransform self, float start, float end, float duration,
            CurveType curveType)
        {
            return DoMoveAnchorY(self, start, end, duration, false, curveType);
        }

        /// <summary>
        ///     Y轴移动距离(delta)
        /// </summary>
        public static Tweener DoMoveAnchorY(this RectTransform self, float start, float end, float duration,
            bool timeScale,
            CurveType curveType)
        {
            return new Tweener(CoroutineStarter.Start(DoMoveAnchorYProcess(self, start, end, duration, timeScale,
                curveType)));
        }

        /// <summary>
        ///     X轴移动到end位置
        /// </summary>
        public static Tweener DoMoveAnchorXTo(this RectTransform self, float end, float duration)
        {
            return DoMoveAnchorXTo(self, end, duration, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     X轴移动到end位置
        /// </summary>
        public static Tweener DoMoveAnchorXTo(this RectTransform self, float end, float duration, CurveType curveType)
        {
            // The start is the current x at call time, and the tween always runs on unscaled time.
            return DoMoveAnchorX(self, self.anchoredPosition.x, end, duration, false, curveType);
        }

        /// <summary>
        ///     Y轴移动到end位置
        /// </summary>
        public static Tweener DoMoveAnchorYTo(this RectTransform self, float end, float duration)
        {
            return DoMoveAnchorYTo(self, end, duration, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     Y轴移动到end位置
        /// </summary>
        public static Tweener DoMoveAnchorYTo(this RectTransform self, float end, float duration, CurveType curveType)
        {
            // The start is the current y at call time, and the tween always runs on unscaled time.
            return DoMoveAnchorY(self, self.anchoredPosition.y, end, duration, false, curveType);
        }
        #endregion
        #region Internal
        /// <summary>
        /// Both axes are interpolated with one curve value per frame, so the element moves along
        /// the straight line from start to end.
        /// </summary>
        internal static IEnumerator DoMoveAnchorProcess(RectTransform rectTransform, Vector2 start, Vector2 end,
            float duration,
            bool timeScale, CurveType curveType)
        {
            if (!rectTransform)
            {
                yield break;
            }

            var time = 0f;
            // For example, start (0, 0) and end (100, 50) give length (100, 50). A curve value of
            // 0.5 places the element at (50, 25).
            var length = end - start;

            // A duration of zero or less skips the loop, so the element jumps straight to end.
            while (time < duration)
            {
                rectTransform.anchoredPosition = start + length * TweenCurve.Evaluate(curveType, time / duration);
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            rectTransform.anchoredPosition = end;
        }

        internal static IEnumerator DoMoveAnchorXProcess(RectTransform rectTransform, float start, float end,
            float duration,
            bool timeScale, CurveType curveType)
        {
            if (!rectTransform)
            {
                yield break;
            }

            // y is read once, so any change to y by other code during the tween is overwritten on
            // the next frame.
            var y = rectTransform.anchoredPosition.y;

            var time = 0f;
            var length = end - start;

            while (time < duration)
            {
                rectTransform.anchoredPosition =
                    new Vector2(start + length * TweenCurve.Evaluate(curveType, time / duration), y);
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // The captured y is kept in the final assignment as well.
            rectTransform.anchoredPosition = new Vector2(end, y);
        }

        internal static IEnumerator DoMoveAnchorYProcess(RectTransform rectTransform, float start, float end,
            float duration,
            bool timeScale, CurveType curveType)
        {
            if (!rectTransform)
            {
                yield break;
            }

            // x is held fixed for the whole tween in the same way y is held in the x-only move.
            var x = rectTransform.anchoredPosition.x;

            var time = 0f;
            var length = end - start;

            while (time < duration)
            {
                rectTransform.anchoredPosition =
                    new Vector2(x, start + length * TweenCurve.Evaluate(curveType, time / duration));
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // The tween finishes on the exact end y, alongside the captured x.
            rectTransform.anchoredPosition = new Vector2(x, end);
        }
        #endregion
    }
}
