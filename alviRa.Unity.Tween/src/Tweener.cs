using System;
using System.Collections;
using UnityEngine;

namespace alviRa.Unity.Tween
{
    /// <summary>
    /// Handle of one running tween: it can be stopped, awaited, or yielded inside an alviRa coroutine,
    /// which then waits until the tween ends or is stopped.
    /// </summary>
    public class Tweener : ICustomCoroutineWait
    {
        /// <summary>
        ///     未指定曲线时使用的曲线
        /// </summary>
        public static CurveType defaultCurveType = CurveType.Linear;

        private readonly Coroutine coroutine;

        public Tweener(Coroutine coroutine)
        {
            this.coroutine = coroutine;
        }

        public bool coroutineWaitCompleted => !coroutine.running;

        public void Stop()
        {
            coroutine.Stop();
        }

        public Coroutine.CoroutineAwaiter GetAwaiter()
        {
            return coroutine.GetAwaiter();
        }

        /// <summary>
        ///     在duration内从start插值到end
        /// </summary>
        public static Tweener DoLerp(float start, float end, float duration, Action<float> onUpdate)
        {
            return new Tweener(CoroutineStarter.Start(DoLerpProcess(start, end, duration, defaultCurveType, onUpdate)));
        }

        /// <summary>
        ///     在min和max之间往返，每duration一个来回，直到停止
        /// </summary>
        public static Tweener DoCycle(float min, float max, float duration, Action<float> onUpdate)
        {
            return new Tweener(CoroutineStarter.Start(DoCycleProcess(min, max, duration, defaultCurveType, onUpdate)));
        }

        private static IEnumerator DoLerpProcess(float start, float end, float duration, CurveType curveType,
            Action<float> onUpdate)
        {
            var time = 0f;
            var length = end - start;

            while (time < duration)
            {
                onUpdate(start + length * TweenCurve.Evaluate(curveType, time / duration));
                yield return null;
                time += Time.unscaledDeltaTime;
            }

            onUpdate(end);
        }

        private static IEnumerator DoCycleProcess(float min, float max, float duration, CurveType curveType,
            Action<float> onUpdate)
        {
            var length = max - min;

            for (var time = 0f; ; time += Time.unscaledDeltaTime)
            {
                // Up from min in the first half of each period, back down in the second.
                var t = time / duration % 1f * 2f;
                onUpdate(min + length * TweenCurve.Evaluate(curveType, t < 1f ? t : 2f - t));
                yield return null;
            }
        }
    }
}
