using System.Collections.Generic;

using alviRa.winML;

namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// <see cref="IStep"/> 的基类。请继承 <see cref="Step"/> 或 <see cref="GeneralStep"/>。
    /// 任何基于引擎特殊限制此基类都不能用来定义新的Step，请使用 <see cref="Step"/> 或 <see cref="GeneralStep"/>。
    /// </summary>
    public abstract class StepBase : IStep
    {
        #region 属性
        /// <summary>
        /// 这个Step的ID。
        /// </summary>
        [WinMLSerializable]
        public string guid {get;set;}

        /// <summary>
        /// 静音这一步，这一步将不做任何事，但它的下一步仍会照常执行。
        /// </summary>
        [WinMLSerializable]
        public virtual bool muted {get;set;}

        /// <summary>
        /// 是否只执行一次 <see cref="GetNextSteps(ProcessContext)"/> 返回的Step，详见 <see cref="IStep.onceNextSteps"/>。
        /// </summary>
        public virtual bool onceNextSteps => false;
        #endregion

        #region 用于编辑器的属性

        /// <summary>
        /// 这一步在画布上的位置。
        /// </summary>
        [WinMLSerializable]
        public virtual DrawingData drawingData { get; set; } = new DrawingData();

        #endregion

        /// <returns>下一个要执行的Step。</returns>
        public abstract IEnumerable<string> GetNextSteps(ProcessContext processContext);

    }
}
