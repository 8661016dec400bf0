/*
 * Handle for one delayed call: when the function fires, onCompleted runs and the handle finishes.
 * Finishing, whether by completion or by Stop, queues the function for removal from the Updater.
 */
using System;

namespace alviRa.Unity
{
    public class DelayCallHandle : Handle
    {
        /// <summary>
        /// 延迟时程序结束执行延时调用方法后执行的代理、无论是否已经执行了延时方法，在外部停止执行数据处理器都不会触发这个委托
        /// </summary>
        public event Action onCompleted;

        /// <summary>
        /// 处理器只能在Updater中创建
        /// </summary>
        internal DelayCallHandle(DelayCallFunction delayCallFunction)
        {
            delayCallFunction.onCompleted += () =>
            {
                onCompleted?.Invoke();
                Finish();
            };

            onFinished += () => { Updater.RemoveDelayCall(delayCallFunction); };
        }
    }
}
