/*
 * Handle whose finishing, by Stop or otherwise, queues its late-update function for removal from
 * the Updater.
 */
namespace alviRa.Unity
{
    public class LateUpdateHandle : Handle
    {
        /// <summary>
        /// 处理器只能在Updater中创建
        /// </summary>
        internal LateUpdateHandle(LateUpdateFunction lateUpdateFunction)
        {
            onFinished += () => { Updater.RemoveLateUpdate(lateUpdateFunction); };
        }
    }
}
