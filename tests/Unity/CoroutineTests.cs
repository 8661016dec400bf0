/*
 * Drives coroutines frame by frame through the Frames helper and checks what each routine has
 * logged or whether it is still running. The tests cover the kinds of yielded value a routine can
 * wait on, scaled and real-time waits, how stopping a parent reaches the child it waits on,
 * routines owned by a GameObject, groups that track routines, and awaiting a coroutine from async
 * code.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using alviRa.Unity;
using UnityEngine;
using Xunit;
using Coroutine = alviRa.Unity.Coroutine;

namespace Tests.Unity
{
    public class CoroutineTests
    {
        /// <summary>
        /// Each yielded wait must end before the routine logs "after i", so the log shows exactly
        /// how many waits have been passed.
        /// </summary>
        private static IEnumerator Steps(List<string> log, params object[] waits)
        {
            for (int i = 0; i < waits.Length; i++)
            {
                yield return waits[i];
                log.Add("after " + i);
            }
        }

        [Fact]
        public void WaitsOnTimeFramesConditionsTasksAndNestedRoutines()
        {
            var log = new List<string>();
            bool flag = false;
            var task = new TaskCompletionSource<bool>();
            IEnumerator Nested() { yield return null; log.Add("nested"); }

            // Waits in order: 0 is half a second of scaled time, 1 is one frame, 2 is a condition,
            // 3 is a task, 4 is a nested routine whose "nested" entry lands before "after 4", and
            // 5 is a frame-wait coroutine.
            Coroutine coroutine = CoroutineStarter.Start(Steps(log, new Wait(0.5f), null, new WaitUntilTrue(() => flag), task.Task, Nested(), Coroutine.WaitFrame()));

            // Four frames do not end the half-second wait, but two more pass both it and the
            // single null frame.
            Frames.Run(4);
            Assert.Empty(log);
            Frames.Run(2);
            Assert.Equal(new[] { "after 0", "after 1" }, log);
            // The routine sits on the false condition until here; two frames later it has logged a
            // third entry and is blocked on the unfinished task.
            flag = true;
            Frames.Run(2);
            Assert.Equal(3, log.Count);
            task.SetResult(true);
            Frames.Until(() => !coroutine.running, 1f);
            Assert.Equal(new[] { "after 0", "after 1", "after 2", "after 3", "nested", "after 4", "after 5" }, log);

            // Yields that need no wait go on in the same step, however many come in a row.
            IEnumerator Loop() { for (int i = 0; i < 100000; i++) yield return Task.CompletedTask; }
            // The routine is no longer running as soon as Start returns, so Start runs the first
            // step at once.
            Assert.False(CoroutineStarter.Start(Loop()).running);
        }

        [Fact]
        public void RealTimeWaitsIgnoreTimeScale()
        {
            // Scale zero freezes scaled time only; the finally block restores it so later tests do
            // not run frozen.
            Time.timeScale = 0f;
            try
            {
                Coroutine scaled = Coroutine.Wait(0.2f);
                Coroutine real = Coroutine.WaitRealtime(0.2f);
                Frames.Run(3);
                Assert.True(scaled.running);
                Assert.False(real.running);
                // At scale zero this wait stays running, so it is stopped here rather than left
                // behind.
                scaled.Stop();
            }
            finally
            {
                Time.timeScale = 1f;
            }
        }

        [Fact]
        public void StoppingAParentStopsItsChildUnlessTheChildOptsOut()
        {
            Coroutine child = Coroutine.Wait(10f);
            // UnaffectedByParentStop returns the coroutine itself, so it can be chained after
            // Wait.
            Coroutine freeChild = Coroutine.Wait(10f).UnaffectedByParentStop();
            IEnumerator Parent(Coroutine c) { yield return c; }
            Coroutine parent = CoroutineStarter.Start(Parent(child));
            Coroutine parent2 = CoroutineStarter.Start(Parent(freeChild));
            bool stopped = false, completed = false;
            parent.onStopped += () => stopped = true;
            parent.onCompleted += () => completed = true;

            // A stop raises onStopped and not onCompleted; it reaches the child, but the opted-out
            // child keeps running and is stopped by hand at the end.
            parent.Stop();
            parent2.Stop();
            Frames.Run(2);

            Assert.True(stopped);
            Assert.False(completed);
            Assert.False(child.running);
            Assert.True(freeChild.running);
            freeChild.Stop();
        }

        [Fact]
        public void AnOwnedRoutineStopsWhenItsOwnerIsDestroyed()
        {
            var owner = new GameObject("owner");
            Coroutine coroutine = CoroutineStarter.Start(Steps(new List<string>(), new Wait(10f)), owner);

            Object.Destroy(owner);
            Frames.Run(1);

            Assert.False(coroutine.running);
            owner = new GameObject("inactive");
            owner.SetActive(false);
            // Starting on an inactive owner throws instead of returning a routine.
            Assert.ThrowsAny<System.Exception>(() => CoroutineStarter.Start(Steps(new List<string>()), owner));
        }

        [Fact]
        public void AGroupStopsWhatItHoldsAndForgetsWhatFinished()
        {
            var group = new CoroutineGroup();
            // The cast makes the params array hold one null element instead of passing a null
            // array.
            Coroutine quick = group.Start(Steps(new List<string>(), (object)null));
            Coroutine slow = group.Start(Steps(new List<string>(), new Wait(10f)));
            Frames.Run(2);
            Assert.False(quick.running);
            // The finished routine has already been dropped, so only the slow one is counted.
            Assert.Equal(1, group.count);

            // Stop takes effect at once: no frame is run before the checks.
            group.Stop();

            Assert.False(slow.running);
            Assert.Equal(0, group.count);
        }

        [Fact]
        public void AnAwaitedRoutineResumesTheAwaiterWhenItEnds()
        {
            var log = new List<string>();
            async Task Awaiting()
            {
                await Coroutine.Wait(0.3f);
                log.Add("resumed");
            }

            StandIn.Install();
            Task task = Awaiting();
            // Two frames are not enough for the 0.3-second wait, so the awaiter has not resumed
            // yet.
            Frames.Run(2);
            Assert.Empty(log);
            Frames.Until(() => task.IsCompleted, 1f);
            Assert.Equal(new[] { "resumed" }, log);
        }
    }
}
