/*
 * Checks the tween library by stepping frames of a fixed 0.25 s. Every curve must run from 0 at
 * the start to 1 at the end. A one-second tween of each family must sit on its curve at the
 * midpoint and at its end value afterwards. A cycle must swing until Stop freezes it. Tweeners
 * must be usable with await and as coroutine yields, and stopping must release whoever waits on
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using alviRa.Unity;
using alviRa.Unity.Tween;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Tween
{
    public class TweenTests
    {
        /// <summary>
        /// Each step advances time by 0.25 s, so two steps reach the midpoint of a one-second tween
        /// and four reach its end.
        /// </summary>
        private const float frame = 0.25f;

        [Fact]
        public void EveryCurveRunsFromZeroToOne()
        {
            // The loop covers every value of the enum, so a newly added curve is checked
            // automatically.
            foreach (CurveType curve in Enum.GetValues(typeof(CurveType)))
            {
                Assert.Equal(0f, TweenCurve.Evaluate(curve, 0f), 4);
                Assert.Equal(1f, TweenCurve.Evaluate(curve, 1f), 4);
            }
        }

        [Fact]
        public void EveryTweenFamilyReachesItsEndAfterItsDurationAlongItsCurve()
        {
            // One RectTransform object carries both the TextMeshPro graphic and the CanvasGroup,
            // so several families act on the same object.
            var rect = (RectTransform)new GameObject("Rect", typeof(RectTransform)).transform;
            var graphic = rect.gameObject.AddComponent<TextMeshProUGUI>();
            var group = rect.gameObject.AddComponent<CanvasGroup>();
            var plain = new GameObject("Plain").transform;
            float lerped = 0f;
            // The y of 100 is the start for DoMoveAnchorY, whose -360 is an offset: the expected
            // end is 100 - 360 = -260.
            rect.anchoredPosition = new Vector2(5, 100);

            // Each tween runs 1 s: its value after half of it follows its curve, and after all of it is the end.
            var cases = new (Func<Tweener> start, Func<float> read, float from, float to, CurveType curve)[]
            {
                (() => graphic.DoFade(0, 1, CurveType.InQuart), () => graphic.color.a, 1, 0, CurveType.InQuart),
                (() => graphic.DoGradient(Color.white, Color.black, 1, CurveType.OutSine), () => graphic.color.r, 1, 0, CurveType.OutSine),
                (() => rect.DoMoveAnchorY(-360, 1), () => rect.anchoredPosition.y, 100, -260, CurveType.Linear),
                (() => rect.DoScale2D(1.8f, 1, 1, CurveType.OutBack), () => rect.localScale.y, 1.8f, 1, CurveType.OutBack),
                (() => rect.DoSizeX(100, 300, 1, CurveType.InCubic), () => rect.rect.width, 100, 300, CurveType.InCubic),
                (() => rect.DoRotate2DTo(90, 1), () => rect.localEulerAngles.z, 0, 90, CurveType.Linear),
                (() => plain.DoMoveTo(new Vector3(0, 10, 0), 1), () => plain.position.y, 0, 10, CurveType.Linear),
                (() => group.DoFade(0, 1), () => group.alpha, 1, 0, CurveType.Linear),
                (() => Tweener.DoLerp(12, 1.8f, 1, value => lerped = value), () => lerped, 12, 1.8f, CurveType.Linear),
            };

            // The cases run in sequence on shared objects, so each must reach its end before the
            // next starts.
            foreach (var c in cases)
            {
                Tweener tweener = c.start();
                Frames.Run(2, frame);
                // The midpoint value is start + (end - start) × curve(0.5). For the lerp case that
                // is 12 + (1.8 - 12) × 0.5 = 6.9.
                Assert.Equal(c.from + (c.to - c.from) * TweenCurve.Evaluate(c.curve, 0.5f), c.read(), 3);
                Frames.Run(2, frame);
                // After the full second the tweener reports its wait as done, which is what
                // awaiting and yielding rely on.
                Assert.True(tweener.coroutineWaitCompleted);
                Assert.Equal(c.to, c.read(), 4);
            }
        }

        [Fact]
        public void CycleSwingsUntilStopped()
        {
            float value = 0f;
            Tweener tweener = Tweener.DoCycle(0.2f, 1, 1, v => value = v);
            // The start value is applied at once, before any frame runs.
            Assert.Equal(0.2f, value, 4);
            Frames.Run(2, frame);
            Assert.Equal(1f, value, 4);
            Frames.Run(3, frame);
            // The values fit a swing of 0.5 s each way: 0.2 rises to 1 at 0.5 s, falls back to 0.2
            // at 1 s, and is halfway up again, 0.6, at 1.25 s.
            Assert.Equal(0.6f, value, 4);

            tweener.Stop();
            Frames.Run(2, frame);
            // Once stopped the value stays at 0.6, and the tweener still reports completion so
            // waiters are released.
            Assert.Equal(0.6f, value, 4);
            Assert.True(tweener.coroutineWaitCompleted);
        }

        [Fact]
        public void TweensCanBeStoppedAwaitedAndYielded()
        {
            StandIn.Install();
            var canvasGroup = new GameObject("Group").AddComponent<CanvasGroup>();
            var log = new List<string>();

            // `async void` lets the test fire the await without holding a task; the name is logged
            // only once the tweener completes.
            async void Await(Tweener tweener, string name)
            {
                await tweener;
                log.Add(name);
            }

            IEnumerator Yield(Tweener tweener, string name)
            {
                yield return tweener;
                log.Add(name);
            }

            Await(canvasGroup.DoFade(0, 1), "awaited");
            CoroutineStarter.Start(Yield(Tweener.DoLerp(0, 1, 0.5f, _ => { }), "yielded"));
            Tweener stopped = Tweener.DoLerp(0, 1, 10, _ => { });
            CoroutineStarter.Start(Yield(stopped, "stopped"));

            Frames.Run(1, frame);
            Assert.Empty(log);
            // At 0.75 s only the 0.5 s lerp has finished; the 1 s fade has not.
            Frames.Run(2, frame);
            Assert.Equal(new[] { "yielded" }, log);
            Frames.Run(2, frame);
            Assert.Equal(new[] { "yielded", "awaited" }, log);
            // At 1.25 s the awaited fade is done and has left the alpha at 0.
            Assert.Equal(0f, canvasGroup.alpha);

            stopped.Stop();
            Frames.Run(1, frame);
            // The 10 s lerp never runs out here; only Stop lets its coroutine continue, within one
            // frame.
            Assert.Equal(new[] { "yielded", "awaited", "stopped" }, log);
        }
    }
}
