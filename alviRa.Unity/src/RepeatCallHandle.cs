/*
 * Handle whose finishing, by Stop or otherwise, queues its repeat-call function for removal from
 * the Updater.
 */
namespace alviRa.Unity
{
    public class RepeatCallHandle : Handle
    {
        /// <summary>
        /// 处理器只能在Updater中创建
        /// </summary>
        internal RepeatCallHandle(RepeatCallFunction repeatCallFunction)
        {
            onFinished += () => { Updater.RemoveRepeatCall(repeatCallFunction); };
        }
    }
}
