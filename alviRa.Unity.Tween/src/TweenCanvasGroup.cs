/*
 * Fades a CanvasGroup's alpha by starting a coroutine through CoroutineStarter and wrapping it in
 * a Tweener that can be stopped or awaited. The coroutine interpolates from the alpha at call time
 * to the target with the default curve, and ends quietly if the group is destroyed.
 */
using System.Collections;
using UnityEngine;

namespace alviRa.Unity.Tween
{
    /// <summary>
    /// Alpha fade of a CanvasGroup, made like TweenGraphic.DoFade: real time, default curve.
    /// </summary>
    public static class TweenCanvasGroup
    {
        /// <summary>
        ///     淡入至指定透明度
        /// </summary>
        public static Tweener DoFade(this CanvasGroup self, float end, float duration)
        {
            // The start alpha is read now, so a fade begun during another one starts from the
            // current value.
            return new Tweener(CoroutineStarter.Start(DoFadeProcess(self, self.alpha, end, duration,
                Tweener.defaultCurveType)));
        }

        private static IEnumerator DoFadeProcess(CanvasGroup canvasGroup, float start, float end, float duration,
            CurveType curveType)
        {
            if (!canvasGroup)
            {
                yield break;
            }

            var time = 0f;
            var length = end - start;

            // A duration of zero or less skips the loop and sets the end alpha at once.
            while (time < duration)
            {
                canvasGroup.alpha = start + length * TweenCurve.Evaluate(curveType, time / duration);
                yield return null;
                if (!canvasGroup)
                {
                    yield break;
                }

                // Unscaled time keeps fades moving while Time.timeScale is zero.
                time += Time.unscaledDeltaTime;
            }

            // Sets the exact target, since the loop stops before time / duration reaches 1.
            canvasGroup.alpha = end;
        }
    }
}
