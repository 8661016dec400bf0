/*
 * Provides a step whose successors are a stored list of step IDs, returned unchanged whatever the
 * context. Enumerating the step yields the same IDs in list order, which is the order Process
 * walks them.
 */
using System.Collections;
using System.Collections.Generic;

using alviRa.winML;

namespace alviRa.Sequencing.Process
{

    /// <summary>
    /// 一般的步骤。
    /// </summary>
    public abstract class GeneralStep : Step, IGeneralStep
    {
        /// <summary>
        /// 默认返回 <see cref="nextStepsList"/>。
        /// </summary>
        /// <returns>下一个要执行的Step。</returns>
        public override IEnumerable<string> GetNextSteps(ProcessContext processContext)
        {
            return nextStepsList;
        }

        /// <summary>
        /// Serialized, so edited successor links persist.
        /// </summary>
        [WinMLSerializable]
        public IList<string> nextStepsList { get; set; } = new List<string>();

        IEnumerator<string> IEnumerable<string>.GetEnumerator() {
            return nextStepsList.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return nextStepsList.GetEnumerator();
        }
    }

}
