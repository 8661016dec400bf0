/*
 * Extension methods that animate a UI Graphic's color over time, either its alpha alone or the
 * whole color. Every shorter overload fills in defaults and ends in one of the two full overloads:
 * the current color or alpha as the start, unscaled time, and Tweener.defaultCurveType. The full
 * overloads start an iterator on CoroutineStarter and wrap the result in a Tweener. Each iterator
 * writes one interpolated value per frame from the curve at time/duration, then yields. It ends
 * quietly once the Graphic is destroyed, and otherwise finishes by writing the exact end value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace alviRa.Unity.Tween
{
    public static class TweenGraphic
    {
        #region Alpha

        /// <summary>
        ///     图片淡入至指定透明度
        /// </summary>
        public static Tweener DoFade(this Graphic self, float end, float duration)
        {
            // The start alpha is read from the Graphic when this call is made, so two fades
            // started on the same frame both begin from the same alpha.
            return DoFade(self, self.color.a, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     图片淡入至指定透明度
        /// </summary>
        public static Tweener DoFade(this Graphic self, float end, float duration, bool timeScale)
        {
            return DoFade(self, self.color.a, end, duration, timeScale, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     图片淡入至指定透明度
        /// </summary>
        public static Tweener DoFade(this Graphic self, float end, float duration, bool timeScale, CurveType curveType)
        {
            return DoFade(self, self.color.a, end, duration, timeScale, curveType);
        }

        /// <summary>
        ///     图片淡入至指定透明度
        /// </summary>
        public static Tweener DoFade(this Graphic self, float end, float duration, CurveType curveType)
        {
            return DoFade(self, self.color.a, end, duration, false, curveType);
        }

        /// <summary>
        ///     图片淡入绘制指定透明度
        /// </summary>
        public static Tweener DoFade(this Graphic self, float start, float end, float duration)
        {
            return DoFade(self, start, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     图片淡入绘制指定透明度
        /// </summary>
        public static Tweener DoFade(this Graphic self, float start, float end, float duration, CurveType curveType)
        {
            return DoFade(self, start, end, duration, false, curveType);
        }

        /// <summary>
        ///     图片淡入绘制指定透明度
        /// </summary>
        public static Tweener DoFade(this Graphic self, float start, float end, float duration, bool timeScale,
            CurveType curveType)
        {
            // With timeScale true the tween advances by Time.deltaTime and so follows
            // Time.timeScale. With false, which every shorter overload passes, it advances by
            // Time.unscaledDeltaTime and keeps running even when the time scale is zero.
            return new Tweener(CoroutineStarter.Start(DoFadeProcess(self, start, end, duration, timeScale, curveType)));
        }

        #endregion

        #region Color

        /// <summary>
        ///     将图像渐变至指定颜色
        /// </summary>
        public static Tweener DoGradient(this Graphic self, Color end, float duration)
        {
            // Starts from the Graphic's color as read at call time; like the other overloads
            // without a timeScale flag, it runs on unscaled time.
            return DoGradient(self, self.color, end, duration, false, Tweener.defaultCurveType);
        }

        /// <summary>
        ///     将图像渐变至指定颜色
        /// </summary>
        public static Tweener DoGradient(this Graphic self, Color end, float duration, CurveType curveType)
        {
            return DoGradient(self, self.color, end, duration, false, curveType);
        }

        /// <summary>
        ///     将图像渐变为指定颜色
        /// </summary>
        public static Tweener DoGradient(this Graphic self, Color start, Color end, float duration, CurveType curveType)
        {
            return DoGradient(self, start, end, duration, false, curveType);
        }

        /// <summary>
        ///     将图像渐变为指定颜色
        /// </summary>
        public static Tweener DoGradient(this Graphic self, Color start, Color end, float duration, bool timeScale,
            CurveType curveType)
        {
            return new Tweener(
                CoroutineStarter.Start(DoGradientProcess(self, start, end, duration, timeScale, curveType)));
        }

        #endregion

        #region Internal

        /// <summary>
        /// Only alpha is tweened. The color is copied once before the loop and written back every
        /// frame, so red, green and blue stay at the values they had when the iterator began.
        /// </summary>
        private static IEnumerator DoFadeProcess(Graphic graphic, float start, float end, float duration,
            bool timeScale, CurveType curveType)
        {
            if (!graphic)
            {
                yield break;
            }

            var currentColor = graphic.color;
            var time = 0f;
            // For example, start 0.2 and end 1 give a length of 0.8. A curve value of 0.5 then
            // yields an alpha of 0.2 + 0.8 * 0.5 = 0.6. The curve value is not clamped here.
            var length = end - start;

            // A duration of zero or less skips the loop entirely, so only the final assignment of
            // the end alpha runs.
            while (time < duration)
            {
                currentColor.a = start + length * TweenCurve.Evaluate(curveType, time / duration);
                graphic.color = currentColor;
                yield return null;
                // Unity's bool check is false for a destroyed object, so a Graphic destroyed
                // during the wait ends the tween without being touched again.
                if (!graphic)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // The last frame inside the loop used a fraction below 1, so the end value is set
            // explicitly to land on it exactly.
            currentColor.a = end;
            graphic.color = currentColor;
        }

        private static IEnumerator DoGradientProcess(Graphic graphic, Color start, Color end, float duration,
            bool timeScale, CurveType curveType)
        {
            if (!graphic)
            {
                yield break;
            }

            var time = 0f;

            while (time < duration)
            {
                // Color.Lerp clamps its fraction to 0..1, so curve values outside that range are
                // cut off here, unlike in the fade.
                graphic.color = Color.Lerp(start, end, TweenCurve.Evaluate(curveType, time / duration));
                yield return null;
                if (!graphic)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // This writes end exactly once the elapsed time reaches or passes duration.
            graphic.color = end;
        }

        #endregion
    }
}
