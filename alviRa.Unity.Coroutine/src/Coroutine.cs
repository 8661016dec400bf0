/*
 * Each Coroutine is the public handle for one running CoroutineCore, and the static helpers each
 * start a small coroutine that yields a single wait object. A handle ends in one of two ways. Stop
 * raises onStopped and asks the core to stop, or the core's onCompleted event reaches OnCompleted.
 * Both paths then run Finish, which raises onFinished, clears running and the core reference,
 * completes the optional Task and resumes any pending await.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace alviRa.Unity
{
    public class Coroutine
    {
        #region Events

        public event Action onStopped;
        public event Action onCompleted;
        public event Action onFinished;
        #endregion

        #region External static methods

        static public Coroutine Wait(float duration) => CoroutineStarter.Start(WaitProcess(duration));
        static public Coroutine WaitAll(params object[] objects) => CoroutineStarter.Start(WaitAllProcess(objects));
        /// <summary>
        /// The method group goes through the Func overload, and the single null yield ends the
        /// coroutine on the updater's next Update.
        /// </summary>
        static public Coroutine WaitFrame() => CoroutineStarter.Start(WaitFrameProcess);
        static public Coroutine WaitRealtime(float duration) => CoroutineStarter.Start(WaitRealtimeProcess(duration));
        static public Coroutine WaitUntilTrue(Func<bool> function) => CoroutineStarter.Start(WaitUntilTrueProcess(function));
        static public Coroutine WaitAsyncOperation(AsyncOperation asyncOperation) => CoroutineStarter.Start(WaitAsyncOperationProcess(asyncOperation));

        /// <summary>
        /// Yields the objects one after another, so each is waited on in turn. A value the core
        /// treats as nothing special costs one frame.
        /// </summary>
        static private IEnumerator WaitAllProcess(object[] objects)
        {
            foreach (var item in objects)
            {
                yield return item;
            }
        }
        static private IEnumerator WaitFrameProcess()
        {
            yield return null;
        }
        static private IEnumerator WaitProcess(float duration)
        {
            yield return new Wait(duration);
        }
        static private IEnumerator WaitRealtimeProcess(float duration)
        {
            yield return new WaitRealtime(duration);
        }
        static private IEnumerator WaitUntilTrueProcess(Func<bool> function)
        {
            yield return new WaitUntilTrue(function);
        }
        static private IEnumerator WaitAsyncOperationProcess(AsyncOperation asyncOperation)
        {
            yield return asyncOperation;
        }
        #endregion

        /// <summary>
        /// The parent core reads this when it is stopped while waiting on this handle.
        /// </summary>
        internal bool unaffectedByParentStop;
        internal CoroutineCore coroutineCore;
        /// <summary>
        /// The awaiter sets this and Finish calls it. It holds one continuation, so a later await
        /// replaces an earlier one.
        /// </summary>
        internal Action continuation;

        private TaskCompletionSource<bool> taskCompletionSource;

        public bool running { get; private set; }
        public Task task => GetTask();
        internal string name => coroutineCore.name;

        internal Coroutine(CoroutineCore coroutineCore)
        {
            running = true;
            this.coroutineCore = coroutineCore;

            // The handler is subscribed before the core's first step runs, so a coroutine that
            // completes during that step still reaches Finish and is not running when returned.
            coroutineCore.onCompleted += OnCompleted;
        }

        /// <summary>
        /// 立即停止协程,此时协程内核很可能会在队列中等待回收(内部实现为延迟一帧回收)
        /// </summary>
        public void Stop()
        {
            if (!running) return;
            // Finish clears coroutineCore, so this also guards a handle that has already ended.
            if (coroutineCore == null) return;

            // Stopping raises onStopped and onFinished but never onCompleted, because the stopped
            // core returns before its completion check.
            onStopped?.Invoke();
            onStopped = null;
            // This only flags the core. The core removes itself on its next Update and is pooled
            // at the start of the updater's Update after that, while running turns false at once
            // through Finish.
            coroutineCore.RequestStop();
            Finish();
        }

        /// <summary>
        /// 默认情况下如果协程是另一个协程的子协程,当启动该协程的协程强制停下时子协程也会停止,
        /// 调用该方法后则可以必免这种情况,父协程停止不会影响子协程的运行
        /// </summary>
        public Coroutine UnaffectedByParentStop()
        {
            unaffectedByParentStop = true;
            return this;
        }

        /// <summary>
        /// 以便协程对象可以使用await语法
        /// </summary>
        public CoroutineAwaiter GetAwaiter()
        {
            return new CoroutineAwaiter(this);
        }

        /// <summary>
        /// onFinished handlers still see running as true and the core as set. Each event is cleared
        /// after raising, so the handle does not keep its handlers.
        /// </summary>
        private void Finish()
        {
            onFinished?.Invoke();
            onFinished = null;

            running = false;
            coroutineCore = null;

            // The task completes with false whether the coroutine stopped or completed.
            taskCompletionSource?.SetResult(false);

            // Resumes an awaiting method synchronously inside Finish, on whichever call stack
            // stopped or completed the coroutine.
            continuation?.Invoke();
        }

        private void OnCompleted()
        {
            onCompleted?.Invoke();
            onCompleted = null;

            Finish();
        }

        private Task GetTask()
        {
            // The Task is created lazily. If the coroutine has already ended, the new Task is
            // completed before it is returned.
            if (taskCompletionSource == null)
            {
                taskCompletionSource = new TaskCompletionSource<bool>();
                if (!running)
                {
                    taskCompletionSource.SetResult(false);
                }
            }

            return taskCompletionSource.Task;
        }

        public readonly struct CoroutineAwaiter : INotifyCompletion
        {
            /// <summary>
            /// An ended coroutine lets await continue at once without storing a continuation.
            /// GetResult returns nothing, so awaiting cannot tell a stop from a completion.
            /// </summary>
            public bool IsCompleted => !coroutine.running;
            private readonly Coroutine coroutine;
            internal CoroutineAwaiter(Coroutine coroutine) => this.coroutine = coroutine;
            public void GetResult() { }
            void INotifyCompletion.OnCompleted(Action continuation) => coroutine.continuation = continuation;
        }
    }
}
