namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// 基础步骤项。
    /// </summary>
    public abstract class Step : StepBase
    {
        /// <summary>
        /// 执行此步骤。
        /// </summary>
        /// <param name="processContext">当前执行上下文。</param>
        public virtual void Execute(ProcessContext processContext)
        {
        }
    }
}
