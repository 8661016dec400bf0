namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// Process 上下文，包含当前<see cref="Step.Execute(ProcessContext)"/>调用的参数。
    /// </summary>
    public readonly struct ProcessContext
    {
        /// <summary>
        /// 此次执行依赖的外部数据。
        /// </summary>
        public readonly object data;

        /// <summary>
        /// 当前执行的 <see cref="IProcess"/> 。
        /// </summary>
        public readonly IProcess process;

        /// <summary>
        /// A value type passed by copy, so steps cannot replace the process or data seen by later
        /// steps.
        /// </summary>
        public ProcessContext(IProcess process, object data)
        {
            this.process = process;
            this.data = data;
        }


        /// <summary>
        /// A direct cast: a wrong T throws InvalidCastException, and null data throws for a
        /// non-nullable value type T.
        /// </summary>
        public T GetData<T>() => (T)data;
    }
}
