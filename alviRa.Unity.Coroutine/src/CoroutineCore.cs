/*
 * Steps one IEnumerator and treats each yielded value as a wait. NoneWait advances the enumerator
 * and looks at the type of Current. If that wait is already met, it continues in the same pass;
 * otherwise it records a WaitType and its target. Later Update calls poll that target through the
 * matching method, and Continue returns to None so the loop advances again without waiting a
 * frame. Update reports the resulting state, removes the core through CoroutineStarter when it is
 * stopped or completed, and raises onCompleted. Instances are pooled: Release clears the fields
 * and Initialize rearms the core with a new enumerator.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace alviRa.Unity
{
    using UnityEngine;

    internal class CoroutineCore
    {
        /// <summary>
        /// Raised only when the enumerator runs out, never on stop. The Coroutine handle subscribes
        /// to it.
        /// </summary>
        public event Action onCompleted;

        /// <summary>
        /// 用于调试,每个协程的名称
        /// </summary>
        public string name;

        /// <summary>
        /// True selects Time.deltaTime in TimeWait, false selects Time.unscaledDeltaTime.
        /// </summary>
        private bool timeScale = false;                             //协程暂停是否受TimeScale影响的标记
        private bool requestStop = false;
        private bool continuing = false;                            //同一帧内需要继续更新的标记

        private float duration;                                     //需要等待的时间量
        private float currentTime;                                  //当前等待的时间量

        private WaitType waitType = WaitType.None;

        private IEnumerator enumerator = null;                      //协程内核
        private CoroutineState coroutineState;                      //协程运行状态

        private ICustomCoroutineWait customCoroutineWait;           //如果需要自定义等待过程则保存
        private Task task;                                          //如果yield出来的是一个任务则保存
        private Func<bool> nextFunction;                            //next函数,协程会每帧执行该函数判断是否可以继续执行
        /// <summary>
        /// NoneWait's nesting check walks this link by link, and this core stops the child when it
        /// is stopped, unless the child opted out.
        /// </summary>
        private Coroutine child = null;                             //另一个子协程
        private AsyncOperation asyncOperation;                      //异步操作
        /// <summary>
        /// A nested enumerator gets its own core that is never queued in the updater. This core
        /// drives it from EnumeratorWait.
        /// </summary>
        private CoroutineCore enumeratorCoroutine = null;           //如果yield出来的是另一个协程内核则保存

        public CoroutineCore(IEnumerator enumerator)
        {
            Initialize(enumerator);
        }
        /// <summary>
        /// Resets the fields for pooling. coroutineState is left as it is, and Initialize sets it
        /// again.
        /// </summary>
        public void Release()
        {
            name = null;
            onCompleted = null;
            // requestStop must be cleared, or a reused core would stop on its first update.
            timeScale = requestStop = false;
            child = null;
            duration = currentTime = 0;
            waitType = WaitType.None;
            enumerator = null;
            customCoroutineWait = null;
            enumeratorCoroutine = null;
            task = null;
            nextFunction = null;
            asyncOperation = null;
        }
        /// <summary>
        /// Only sets a flag. RecursiveUpdate and NoneWait act on it during the next Update.
        /// </summary>
        public void RequestStop() => requestStop = true;
        public void Initialize(IEnumerator enumerator)
        {
            this.enumerator = enumerator;
            coroutineState = CoroutineState.Running;
        }
        /// <summary>
        /// 执行一次更新
        /// </summary>
        /// <returns></returns>
        internal CoroutineState Update()
        {
            RecursiveUpdate();

            if (requestStop)
            {
                //停止状态下如果有正在执行的子协程,更新内核也会强制将子协程停止
                //首先从执行队列移除
                CoroutineStarter.Remove(this);
                if (child != null)
                {
                    if (!child.unaffectedByParentStop)
                    {
                        child.Stop();
                    }
                }
                // Returning here, before the completion check, means onCompleted is not raised for
                // a stopped core.
                return coroutineState = CoroutineState.Stopped;
            }

            if (coroutineState == CoroutineState.Completed)
            {
                //如果协程已经执行完毕从更新队列去除
                CoroutineStarter.Remove(this);
                // This is where completion reaches the handle. The core itself is pooled at the
                // start of the updater's next Update.
                onCompleted?.Invoke();
            }

            return coroutineState;
        }
        private void RecursiveUpdate()
        {
            // Continue asks for another pass in the same frame; looping here rather than calling back
            // keeps the stack flat however many yields in a row need no wait.
            do
            {
                continuing = false;
                // Checked on every pass, because code run by MoveNext or by a wait's predicate may
                // have requested a stop.
                if (requestStop)
                {
                    coroutineState = CoroutineState.Stopped;
                    return;
                }

                // Each wait method either returns with waitType unchanged, which keeps the wait
                // for the next Update, or calls Continue to loop again now.
                switch (waitType)
                {
                    case WaitType.None:
                        NoneWait();
                        break;
                    case WaitType.Time:
                        TimeWait();
                        break;
                    case WaitType.Task:
                        TaskWait();
                        break;
                    case WaitType.Custom:
                        CustomWait();
                        break;
                    case WaitType.Function:
                        FunctionWait();
                        break;
                    case WaitType.Coroutine:
                        CoroutineWait();
                        break;
                    case WaitType.Enumerator:
                        EnumeratorWait();
                        break;
                    case WaitType.AsyncOperation:
                        AsyncOperationWait();
                        break;
                }
            } while (continuing);
        }

        private void NoneWait()
        {
            // An exhausted enumerator marks the core Completed. Update then removes the core and
            // raises onCompleted.
            if (!enumerator.MoveNext())
            {
                coroutineState = CoroutineState.Completed;
                return;
            }

            // The enumerator's own code may have stopped its handle during MoveNext.
            if (requestStop)
            {
                coroutineState = CoroutineState.Stopped;
                return;
            }

            // Null, and any value that matches none of the checks below, leave waitType at None,
            // so the enumerator advances again on the next Update.
            var current = enumerator.Current;
            if (current == null) { return; }
            if (current is Wait wait)
            {
                // A wait shorter than this frame's deltaTime costs no frame. With deltaTime 0.016,
                // Wait(0.01) continues now, while Wait(0.5) switches to TimeWait.
                if (wait.duration < Time.deltaTime)
                {
                    Continue();
                    return;
                }

                //initialize data
                currentTime = 0;
                timeScale = true;
                duration = wait.duration;
                waitType = WaitType.Time;
                return;
            }

            if (current is IEnumerator childEnumerator)
            {
                // The nested core takes its first step immediately. If it has already ended, this
                // core goes on in the same pass, and the nested core has already queued its own
                // removal, which also returns it to the pool.
                var enumeratorCoroutine = CoroutineCorePool.Pop(childEnumerator);
                if (enumeratorCoroutine.Update() != CoroutineState.Running)
                {
                    Continue();
                    return;
                }

                this.enumeratorCoroutine = enumeratorCoroutine;
                waitType = WaitType.Enumerator;
                return;
            }

            if (current is Coroutine coroutine)
            {
                // An ended handle never changes state again, so waiting on it is skipped.
                if (!coroutine.running)
                {
                    Continue();
                    return;
                }

                //协程嵌套检查
                //从当前协程往上一直找自身检测是否有循环引用,因为父协程的执行顺序总是早于子协程,所以找到启动该协程的父协程就不用继续找下去了
                //如果真的出现了循环引用本身就是用户的设计逻辑出现了问题,会导致未预期的行为
                var currentCoroutineCore = coroutine.coroutineCore;
                while (currentCoroutineCore != null)
                {
                    if (currentCoroutineCore == this)
                    {
                        Continue();
                        return;
                    }

                    // The walk follows the chain of child handles only. For example, if B is
                    // waiting on A's handle and A now yields B's handle, the walk from B reaches
                    // this core, so A continues instead of waiting forever.
                    currentCoroutineCore = currentCoroutineCore.child?.coroutineCore;
                }

                // CoroutineWait polls this handle, and this core stops it when this core is
                // stopped.
                child = coroutine;
                waitType = WaitType.Coroutine;
                return;
            }

            if (current is Task task)
            {
                // IsCompleted is also true for faulted or canceled tasks, so those resume the
                // coroutine without rethrowing.
                if (task.IsCompleted)
                {
                    Continue();
                    return;
                }

                this.task = task;
                waitType = WaitType.Task;
                return;
            }

            if (current is WaitUntilTrue waitUntilTrue)
            {
                // The predicate is called once now, then once per Update until it returns true.
                if (waitUntilTrue.function())
                {
                    Continue();
                    return;
                }

                waitType = WaitType.Function;
                nextFunction = waitUntilTrue.function;
                return;
            }

            if (current is WaitRealtime waitRealtime)
            {
                // The same shortcut as Wait, but measured against unscaled time.
                if (waitRealtime.duration < Time.unscaledDeltaTime)
                {
                    Continue();
                    return;
                }

                currentTime = 0;
                timeScale = false;
                waitType = WaitType.Time;
                duration = waitRealtime.duration;
                return;
            }

            // Checked after the built-in types, so an object that matches an earlier case is
            // handled as that case instead.
            if (current is ICustomCoroutineWait customCoroutineWait)
            {
                if (customCoroutineWait.coroutineWaitCompleted)
                {
                    Continue();
                    return;
                }

                waitType = WaitType.Custom;
                this.customCoroutineWait = customCoroutineWait;
                return;
            }

            if (current is AsyncOperation asyncOperation)
            {
                if (asyncOperation.isDone)
                {
                    Continue();
                    return;
                }

                this.asyncOperation = asyncOperation;
                waitType = WaitType.AsyncOperation;
                return;
            }
        }

        /// <summary>
        /// 继续同一帧更新，只要有任何状态发生变化
        /// </summary>
        private void Continue()
        {
            // Returning to None makes the loop's next pass call NoneWait and advance the
            // enumerator within this same Update.
            waitType = WaitType.None;
            continuing = true;
        }

        private void TaskWait()
        {
            if (!task.IsCompleted)
            {
                return;
            }

            Continue();
        }

        private void TimeWait()
        {
            // Overshoot is not carried forward. With duration 0.5 and deltaTime 0.2, the total
            // reaches 0.6 on the third Update, which continues.
            currentTime += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            if (currentTime < duration)
            {
                return;
            }

            Continue();
        }

        private void CustomWait()
        {
            if (!customCoroutineWait.coroutineWaitCompleted)
            {
                return;
            }

            Continue();
        }

        private void FunctionWait()
        {
            if (!nextFunction())
            {
                return;
            }

            Continue();
        }

        private void CoroutineWait()
        {
            // Polls the handle, which stops running on both completion and stop.
            if (child.running)
            {
                return;
            }

            Continue();
        }

        private void EnumeratorWait()
        {
            // Steps the nested core as part of this core's update, so the nested enumerator
            // advances once per parent Update.
            if (enumeratorCoroutine.Update() == CoroutineState.Running)
            {
                return;
            }

            Continue();
        }

        private void AsyncOperationWait()
        {
            if (!asyncOperation.isDone)
            {
                return;
            }

            Continue();
        }
    }
}
