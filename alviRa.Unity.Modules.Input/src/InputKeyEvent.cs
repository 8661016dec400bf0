/*
 * Dispatches one key phase to a stack of listeners, newest first. Plain listeners let dispatch
 * reach older ones; a blocking listener runs and stops it; an async blocking listener starts its
 * task, stops dispatch and disables this event until the task ends; a permanent blocker stops
 * dispatch without running anything. One-shot entries and removals requested during Invoke are
 * queued and applied after the loop, so the index-based walk never skips or repeats an entry.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using System;

namespace alviRa.Unity.Modules.Input
{
    /// <summary>
    /// One instance per key phase; onUp and onDown have separate enabled flags, so blocking one
    /// never blocks the other.
    /// </summary>
    public class InputKeyEvent
    {
        private class Listener : IListener
        {
            public readonly Action listener;
            public bool onlyOnce { get; }

            public Listener(Action listener, bool onlyOnce)
            {
                this.onlyOnce = onlyOnce;
                this.listener = listener;
            }

            /// <summary>
            /// Delegate equality compares target and method, so an equal delegate built again from
            /// the same method group also matches; Remove takes the oldest match.
            /// </summary>
            public bool IsMatch(Delegate listener) => this.listener == listener;
        }

        private class BlockingListener : IListener
        {
            public readonly Action listener;
            public bool onlyOnce { get; }

            public BlockingListener(Action listener, bool onlyOnce)
            {
                this.onlyOnce = onlyOnce;
                this.listener = listener;
            }

            public bool IsMatch(Delegate listener) => this.listener == listener;
        }

        private class AsyncBlockingListener : IListener
        {
            public readonly Func<Task> listener;
            public bool onlyOnce { get; }

            public AsyncBlockingListener(Func<Task> listener, bool onlyOnce)
            {
                this.onlyOnce = onlyOnce;
                this.listener = listener;
            }

            public bool IsMatch(Delegate listener) => this.listener == listener;
        }

        internal class PermanentlyBlockedListener : IListener
        {
            public bool onlyOnce => false;
            /// <summary>
            /// Never matches a delegate, so only RemoveBlock, comparing by reference, can take it
            /// out.
            /// </summary>
            public bool IsMatch(Delegate listener) => false;
        }

        public readonly string name;
        public readonly InputActionKey inputActionKey;
        /// <summary>
        /// True only while Invoke loops; removals then go to waitForRemoveList instead of shifting
        /// listenerList under the loop's index.
        /// </summary>
        private bool invoking = false;
        private readonly List<IListener> listenerList = new List<IListener>();
        private readonly List<IListener> waitForRemoveList = new List<IListener>();
        /// <summary>
        /// Cleared only by BlockUnilt while its task runs; when false, Invoke returns at once and
        /// skips one-shot cleanup too.
        /// </summary>
        private bool enabled = true;

        public InputKeyEvent(InputActionKey inputActionKey)
        {
            this.inputActionKey = inputActionKey;
        }

        public InputKeyEvent(string name, InputActionKey inputActionKey) : this(inputActionKey)
        {
            this.name = name;
        }

        internal void Invoke()
        {
            if (!enabled) return;

            invoking = true;
            // Walks newest to oldest; example: Add(a), AddBlock(b), Add(c) calls c, then b, then
            // stops, so a is skipped. Listeners added by a callback land above the start index and
            // first run on the next Invoke.
            for (int index = listenerList.Count - 1; index >= 0; index--)
            {
                IListener listener = listenerList[index];

                // Queued before the break checks, so a one-shot blocker is consumed even though it
                // ends dispatch.
                if (listener.onlyOnce)
                    waitForRemoveList.Add(listener);

                if (listener is PermanentlyBlockedListener)
                    break;

                if (listener is BlockingListener blockingListener)
                {
                    blockingListener.listener();
                    break;
                }

                if (listener is AsyncBlockingListener asyncBlockingListener)
                {
                    // BlockUnilt sets enabled false before its first await, so later presses are
                    // ignored until the task ends; an already finished task re-enables at once.
                    // The returned task is not awaited.
                    BlockUnilt(asyncBlockingListener.listener());
                    break;
                }

                // listener 必然是 Listener
                (listener as Listener).listener();
            }

            invoking = false;
            if (waitForRemoveList.Count == 0) return;

            // Remove on an entry already gone just returns false, so a one-shot entry also queued
            // by Remove or Clear is harmless.
            foreach (IListener listener in waitForRemoveList)
                listenerList.Remove(listener);
            waitForRemoveList.Clear();
        }

        /// <summary> 等待输入 </summary>
        public Task WaitInput()
        {
            // Completes on the next Invoke that reaches this one-shot entry; a newer blocker or a
            // disabled event leaves it pending.
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            AddOnce(() => taskCompletionSource.SetResult(true));
            return taskCompletionSource.Task;
        }

        /// <summary> 添加监听 </summary>
        public void Add(Action listener) => listenerList.Add(new Listener(listener, false));

        /// <summary> 添加一次性监听 </summary>
        public void AddOnce(Action listener) => listenerList.Add(new Listener(listener, true));

        /// <summary> 添加阻塞性监听 </summary>
        public void AddBlock(Action blockingListener) => listenerList.Add(new BlockingListener(blockingListener, false));

        /// <summary> 添加一次性阻塞性监听 </summary>
        public void AddBlockOnce(Action blockingListener) =>
            listenerList.Add(new BlockingListener(blockingListener, true));

        /// <summary> 添加异步阻塞性监听 </summary>
        public void AddAsyncBlock(Func<Task> asyncBlockingListener) =>
            listenerList.Add(new AsyncBlockingListener(asyncBlockingListener, false));

        /// <summary> 添加一次性异步阻塞性监听 </summary>
        public void AddAsyncBlockingOnce(Func<Task> asyncBlockingListener) =>
            listenerList.Add(new AsyncBlockingListener(asyncBlockingListener, true));

        /// <summary> 添加永久阻塞事件触发(不过全局事件依然保留事件传递性) </summary>
        public EventBlocker AddBlock()
        {
            PermanentlyBlockedListener listener = new PermanentlyBlockedListener();
            listenerList.Add(listener);
            return new EventBlocker(listener);
        }

        /// <summary>
        /// While the task runs, every Invoke returns without calling listeners. Listeners run again
        /// once the task ends, also when it faults; the fault stays on the returned task.
        /// </summary>
        public async Task BlockUnilt(Task task)
        {
            enabled = false;
            try
            {
                await task;
            }
            finally
            {
                enabled = true;
            }
        }

        /// <summary>
        /// During Invoke the removal is deferred like Remove's, so indices stay valid.
        /// </summary>
        public void Clear()
        {
            // Older listeners not yet reached still run in the current pass.
            if (invoking)
                waitForRemoveList.AddRange(listenerList);
            else
                listenerList.Clear();
        }

        /// <summary> 删除可通用监听 </summary>
        public void Remove(Action listener) => RemoveCore(listener);

        /// <summary> 删除异步监听 </summary>
        public void Remove(Func<Task> listener) => RemoveCore(listener);

        /// <summary> 删除阻断监听 </summary>
        public void RemoveBlock(EventBlocker eventBlocker)
        {
            // Reference comparison; a default EventBlocker holds null, finds nothing and returns.
            IListener listenerForRemove =
                listenerList.Find((listener) => eventBlocker.permanentlyBlockedListener == listener);
            if (listenerForRemove == null) return;

            if (invoking)
                waitForRemoveList.Add(listenerForRemove);
            else
                listenerList.Remove(listenerForRemove);
        }

        private void RemoveCore(Delegate listenerToRemove)
        {
            IListener listenerForRemove = listenerList.Find((listener) => listener.IsMatch(listenerToRemove));
            if (listenerForRemove == null) return;

            if (invoking)
                waitForRemoveList.Add(listenerForRemove);
            else
                listenerList.Remove(listenerForRemove);
        }

        /// <summary>
        /// Mutates and returns the same instance, so key.onDown += f keeps the field's object and
        /// its listeners.
        /// </summary>
        public static InputKeyEvent operator +(InputKeyEvent self, Action listener)
        {
            self.Add(listener);
            return self;
        }

        public static InputKeyEvent operator -(InputKeyEvent self, Action listener)
        {
            self.Remove(listener);
            return self;
        }

        private interface IListener
        {
            bool onlyOnce { get; }
            bool IsMatch(Delegate listener);
        }
    }
}
