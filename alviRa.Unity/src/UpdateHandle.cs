namespace alviRa.Unity
{
    /// <summary>
    /// Finishing the handle queues its function for removal; a new function starts on the next
    /// frame.
    /// </summary>
    public class UpdateHandle : Handle
    {
        /// <summary>
        /// 处理器只能在Updater中创建
        /// </summary>
        internal UpdateHandle(UpdateFunction updateFunction)
        {
            onFinished += () => { Updater.RemoveUpdate(updateFunction); };
        }
    }
}
