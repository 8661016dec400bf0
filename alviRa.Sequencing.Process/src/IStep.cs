using System.Collections.Generic;

namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// 步骤。这是序列执行时执行的步骤实际单元。
    /// 
    /// 注意，这个接口应同时适用于作为定义的步骤和实例的步骤。
    /// </summary>
    public interface IStep
    {
        /// <summary>
        /// 这个Step的ID。
        /// </summary>
        string guid { get; set; }

        /// <summary>
        /// A muted step skips its own work, but its next steps still run.
        /// </summary>
        bool muted { get; set; }

        /// <summary>
        /// 是否只执行一次 <see cref="GetNextSteps(ProcessContext)"/> 返回的Step。
        /// 
        /// 此模式用于模块化的分支序列。
        /// </summary>
        bool onceNextSteps { get; }

        /// <summary>
        /// 编辑器绘制的位置。
        /// </summary>
        DrawingData drawingData {get;set;}

        /// <param name="processContext">当前执行上下文。</param>
        /// <returns>下一个要执行的Step。</returns>
        IEnumerable<string> GetNextSteps(ProcessContext processContext);
    }


    /// <summary>
    /// 一般步骤，包含下一步骤的列表。
    /// </summary>
    public interface IGeneralStep : IStep, IEnumerable<string>
    {
        /// <summary>
        /// The guids listed here must be keys in the owning process's step dictionary, or running
        /// the sequence throws when it reaches them.
        /// </summary>
        IList<string> nextStepsList { get; }
    }
}
