/*
 * Extension methods that animate a RectTransform's localScale on x and y while leaving z as it
 * was. Overloads accept a single uniform value, Vector2 start and end values, or a new y alone.
 * Missing arguments default to the current scale, unscaled time and Tweener.defaultCurveType. All
 * of them end in one full overload, which starts an iterator on CoroutineStarter and wraps it in a
 * Tweener. The iterator writes one interpolated scale per frame, stops if the RectTransform is
 * destroyed, and finally snaps to the end scale.
 */
using System.Collections;
using UnityEngine;

namespace alviRa.Unity.Tween
{
    /// <summary>
    ///     补间动画和动画过渡
    /// </summary>
    public static class TweenRectTransform_Scale
    {
        #region Scale

        /// <summary>
        ///     沿Y轴缩放；
        /// </summary>
        public static Tweener DoScaleY(this RectTransform self, float end, float duration)
        {
            // Both arguments are Vector3 values converted to Vector2, which drops z. The end comes
            // from calling SetY with end on the current scale.
            return DoScale2D(self, (self.localScale), (self.localScale.SetY(end)), duration);
        }

        /// <summary>
        ///     沿Y轴缩放
        /// </summary>
        public static Tweener DoScaleY(this RectTransform self, float end, float duration, CurveType curveType)
        {
            return DoScale2D(self, (self.localScale), (self.localScale.SetY(end)), duration, curveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, Vector2 end, float duration)
        {
            // The current localScale, read at call time, becomes the start after its z is dropped
            // by the Vector2 conversion.
            return DoScale2D(self, (self.localScale), end, duration);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, Vector2 end, float duration, CurveType curveType)
        {
            return DoScale2D(self, (self.localScale), end, duration, curveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, Vector2 start, Vector2 end, float duration)
        {
            return DoScale2D(self, start, end, duration, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, Vector2 start, Vector2 end, float duration,
            CurveType curveType)
        {
            return DoScale2D(self, start, end, duration, false, curveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, float end, float duration)
        {
            // A uniform tween starts from the current x for both axes. For example, a scale of (1,
            // 2, 1) tweened to 3 starts at (1, 1), so y drops from 2 to 1 on the first frame.
            return DoScale2D(self, self.localScale.x, end, duration);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, float end, float duration, CurveType curveType)
        {
            return DoScale2D(self, self.localScale.x, end, duration, curveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, float start, float end, float duration)
        {
            return DoScale2D(self, start, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, float start, float end, float duration, bool timeScale)
        {
            return DoScale2D(self, start, end, duration, timeScale, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, float start, float end, float duration,
            CurveType curveType)
        {
            return DoScale2D(self, start, end, duration, false, curveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, float start, float end, float duration, bool timeScale,
            CurveType curveType)
        {
            // A single value is expanded into an equal x and y, so the result is always a uniform
            // x/y scale.
            return DoScale2D(self, new Vector2(start, start), new Vector2(end, end), duration, timeScale, curveType);
        }

        /// <summary>
        ///     将localScale沿xy轴缩放
        /// </summary>
        public static Tweener DoScale2D(this RectTransform self, Vector2 start, Vector2 end, float duration,
            bool timeScale, CurveType curveType)
        {
            // timeScale true advances by Time.deltaTime and follows Time.timeScale; false advances
            // by Time.unscaledDeltaTime.
            return new Tweener(CoroutineStarter.Start(DoScale2DProcess(self, start, end, duration, timeScale,
                curveType)));
        }

        #endregion
        
        #region Internal
        internal static IEnumerator DoScale2DProcess(RectTransform rectTransform, Vector2 start, Vector2 end,
            float duration,
            bool timeScale,
            CurveType curveType)
        {
            if (!rectTransform)
            {
                yield break;
            }

            // z is captured once and written back every frame, so no overload can change it.
            var z = rectTransform.localScale.z;

            var time = 0f;
            var length = end - start;

            // A duration of zero or less skips the loop, and the end scale is applied immediately.
            while (time < duration)
            {
                // One curve value scales both axes together. For example, start (1, 1) and end (2,
                // 3) with a curve value of 0.5 give (1.5, 2).
                var current = start + length * TweenCurve.Evaluate(curveType, time / duration);
                rectTransform.localScale = new Vector3(current.x, current.y, z);
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // This sets the exact end scale, since the last in-loop frame used a fraction below 1.
            rectTransform.localScale = new Vector3(end.x, end.y, z);
        }

        #endregion
  
    }
}
