/*
 * Extension methods that animate a RectTransform's width or height in two ways. The Size methods
 * call SetSizeWithCurrentAnchors, which sets the actual size along one axis relative to the
 * current anchors. The SizeDelta methods write sizeDelta directly. Every public overload needs an
 * explicit start and end, and the shorter ones default to unscaled time and
 * Tweener.defaultCurveType. The full overloads start an iterator on CoroutineStarter and wrap it
 * in a Tweener. Each iterator writes one value per frame, stops if the RectTransform is destroyed,
 * and snaps to end when the time runs out.
 */
using System.Collections;
using UnityEngine;

namespace alviRa.Unity.Tween
{
    /// <summary>
    ///     补间动画和动画过渡
    /// </summary>
    public static class TweenRectTransform_Size
    {
        #region Size

        /// <summary>
        ///     设置X尺寸的大小
        /// </summary>
        public static Tweener DoSizeX(this RectTransform self, float start, float end, float duration)
        {
            // No overload reads the current size, so a tween that should begin where the element
            // already is must pass that size as start.
            return DoSizeX(self, start, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     设置X尺寸的大小
        /// </summary>
        public static Tweener DoSizeX(this RectTransform self, float start, float end, float duration,
            CurveType curveType)
        {
            return DoSizeX(self, start, end, duration, false, curveType);
        }

        /// <summary>
        ///     设置X尺寸的大小
        /// </summary>
        public static Tweener DoSizeX(this RectTransform self, float start, float end, float duration, bool timeScale,
            CurveType curveType)
        {
            // timeScale true follows Time.timeScale through Time.deltaTime; false uses
            // Time.unscaledDeltaTime.
            return new Tweener(CoroutineStarter.Start(DoSizeXProcess(self, start, end, duration, timeScale, curveType)));
        }

        /// <summary>
        ///     设置Y尺寸的大小
        /// </summary>
        public static Tweener DoSizeY(this RectTransform self, float start, float end, float duration)
        {
            return DoSizeY(self, start, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     设置Y尺寸的大小
        /// </summary>
        public static Tweener DoSizeY(this RectTransform self, float start, float end, float duration,
            CurveType curveType)
        {
            return DoSizeY(self, start, end, duration, false, curveType);
        }

        /// <summary>
        ///     设置Y尺寸的大小
        /// </summary>
        public static Tweener DoSizeY(this RectTransform self, float start, float end, float duration, bool timeScale,
            CurveType curveType)
        {
            return new Tweener(CoroutineStarter.Start(DoSizeYProcess(self, start, end, duration, timeScale, curveType)));
        }

        /// <summary>
        ///     设置宽度大小
        /// </summary>
        public static Tweener DoSizeDeltaX(this RectTransform self, float start, float end, float duration)
        {
            // sizeDelta is the size minus the distance between the anchors. It equals the width
            // only when the horizontal anchors coincide, so this can behave differently from
            // DoSizeX on stretched elements.
            return DoSizeDeltaX(self, start, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     设置宽度大小
        /// </summary>
        public static Tweener DoSizeDeltaX(this RectTransform self, float start, float end, float duration,
            bool timeScale,
            CurveType curveType)
        {
            // The full overload routes into the sizeDelta iterator, not the
            // SetSizeWithCurrentAnchors one.
            return new Tweener(
                CoroutineStarter.Start(DoSizeDeltaXProcess(self, start, end, duration, timeScale, curveType)));
        }

        /// <summary>
        ///     设置高度的大小
        /// </summary>
        public static Tweener DoSizeDeltaY(this RectTransform self, float start, float end, float duration)
        {
            return DoSizeDeltaY(self, start, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     设置高度的大小
        /// </summary>
        public static Tweener DoSizeDeltaY(this RectTransform self, float start, float end, float duration,
            bool timeScale,
            CurveType curveType)
        {
            // The full overload routes into the sizeDelta iterator, which keeps the width captured
            // at its start.
            return new Tweener(
                CoroutineStarter.Start(DoSizeDeltaYProcess(self, start, end, duration, timeScale, curveType)));
        }
        #endregion
        
        #region Internal

        /// <summary>
        /// Only the horizontal axis is set on each frame, so the height is never written and may be
        /// changed by other code during the tween.
        /// </summary>
        internal static IEnumerator DoSizeXProcess(RectTransform rectTransform, float start, float end, float duration,
            bool timeScale,
            CurveType curveType)
        {
            if (!rectTransform)
            {
                yield break;
            }

            var time = 0f;
            // For example, start 100 and end 300 give a length of 200. A curve value of 0.25 then
            // sets the width to 150.
            var length = end - start;

            // A duration of zero or less skips the loop, and the size is set to end at once.
            while (time < duration)
            {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    start + length * TweenCurve.Evaluate(curveType, time / duration));
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // This final call applies the exact end width after the loop.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, end);
        }

        internal static IEnumerator DoSizeYProcess(RectTransform rectTransform, float start, float end, float duration,
            bool timeScale,
            CurveType curveType)
        {
            if (!rectTransform)
            {
                yield break;
            }

            var time = 0f;
            var length = end - start;

            while (time < duration)
            {
                // This mirrors the horizontal iterator on the vertical axis; the width is not
                // written.
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    start + length * TweenCurve.Evaluate(curveType, time / duration));
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // This final call applies the exact end height after the loop.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, end);
        }

        internal static IEnumerator DoSizeDeltaXProcess(RectTransform rectTransform, float start, float end,
            float duration,
            bool timeScale, CurveType curveType)
        {
            if (!rectTransform)
            {
                yield break;
            }

            // The height part of sizeDelta is read once, and any change to it by other code during
            // the tween is overwritten every frame.
            var y = rectTransform.sizeDelta.y;

            var time = 0f;
            var length = end - start;

            while (time < duration)
            {
                rectTransform.sizeDelta =
                    new Vector2(start + length * TweenCurve.Evaluate(curveType, time / duration), y);
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // The captured height is written back together with the exact end width.
            rectTransform.sizeDelta = new Vector2(end, y);
        }

        internal static IEnumerator DoSizeDeltaYProcess(RectTransform rectTransform, float start, float end,
            float duration,
            bool timeScale, CurveType curveType)
        {
            if (!rectTransform)
            {
                yield break;
            }

            // The width part of sizeDelta is captured once and held fixed for the whole tween.
            var x = rectTransform.sizeDelta.x;

            var time = 0f;
            var length = end - start;

            while (time < duration)
            {
                // For example, start 50 and end 150 with a curve value of 0.5 set the height part
                // to 100.
                var current = start + length * TweenCurve.Evaluate(curveType, time / duration);
                rectTransform.sizeDelta = new Vector2(x, current);
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // The final assignment keeps the captured width and sets the exact end height.
            rectTransform.sizeDelta = new Vector2(x, end);
        }

        #endregion
    }
}
