/*
 * Base for the Updater's handles. Stop raises onStopped and then calls Finish; Finish raises
 * onFinished and clears both events. Each event therefore fires at most once, and a finished
 * handle ignores any later Stop call.
 */
using System;

namespace alviRa.Unity
{
    /// <summary>
    /// 运行时程序执行控制器
    /// </summary>
    public abstract class Handle
    {
        private bool running = true;

        /// <summary>
        /// 停止运行这个数据处理器
        /// </summary>
        public void Stop()
        {
            if (running)
            {
                running = false;
                onStopped?.Invoke();
                Finish();
            }
        }

        /// <summary>
        /// Stop事件会在手动停止这个数据处理器时执行，如果这个数据处理器是由于运行结束才停止的，这个事件不会被执行
        /// </summary>
        public event Action onStopped;

        /// <summary>
        /// 这个事件会在停止数据处理器的执行时调用，无论它是由于运行结束才停止的还是由外部手动停止的
        /// </summary>
        public event Action onFinished;


        /// <summary>
        /// 完成时的操作
        /// </summary>
        protected void Finish()
        {
            onFinished?.Invoke();
            // Derived handles call Finish on completion; with the subscribers cleared, a repeated
            // Finish raises nothing.
            onFinished = null;
            onStopped = null;
            running = false;
        }
    }
}
