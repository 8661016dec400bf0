/*
 * Runs a step graph depth-first from the start step, resolving each next-step ID through the
 * inherited step dictionary. Play wraps the stored data and the process in one ProcessContext for
 * the whole walk, then clears the per-run record of once-only steps.
 */
using System.Collections.Generic;

using alviRa.winML;

namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// 步骤序列 (进程)，这是用来实例化可执行序列的定义，相当于程序中的Class。
    /// </summary>
    public class Process : ProcessBase<Step>
    {
        #region 属性

        [WinMLSerializable]
        public override Step startStep {get;set;} = new StartStep();

        #endregion

        #region 运行时数据

        /// <summary>
        /// 执行时传给各步骤的外部数据。
        /// </summary>
        public object data { get; set; }
        #endregion

        /// <summary>
        /// 执行步骤序列。
        /// </summary>
        /// <param name="data">一个与序列无关的外部数据。之后通过 <see cref="ProcessContext.data"/> 传给各步骤。</param>
        public void Play(object data) {
            this.data = data;
            Play();
        }
        /// <summary>
        /// 执行步骤序列，此版本与 <see cref="Play(object)"/> 类似但没有参数，参数应在 <see cref="Play(object)"/> 中先设置。
        /// 这种形式调用便于将方法加入到事件中。
        /// </summary>
        public virtual void Play()
        {
            PlayStep(startStep, new ProcessContext(this, data));
            onlyOnceStepList.Clear();
        }

        /// <summary>
        /// Steps with onceNextSteps already visited in the current run; cleared after each Play.
        /// </summary>
        readonly List<Step> onlyOnceStepList = new List<Step>();

        private void PlayStep(Step step, ProcessContext processContext) {
            if (!step.muted) step.Execute(processContext);
            if (step.onceNextSteps) {
                // A repeat visit still executes the step but stops before its successors; for
                // example, reaching S twice runs S twice yet follows S's next steps once.
                if (onlyOnceStepList.Contains(step)) return;
                onlyOnceStepList.Add(step);
            }
            foreach (var nextStepID in step.GetNextSteps(processContext)) {
                PlayStep(stepDictionary[nextStepID], processContext);
            }
        }
    }
}
