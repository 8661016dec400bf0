/*
 * Defines a step sequence as a set of steps keyed by their guid, plus a start step and editor
 * data. ProcessBase<T> stores steps of one step type T in a dictionary and exposes them through
 * both a typed API and the untyped IProcess API. The untyped add checks the step's type first,
 * then applies the same guid-uniqueness rule as the typed add. Enumerating a process yields only
 * the dictionary's stored steps; the start step is a separate property and appears only if it was
 * also added.
 */
using System.Collections.Generic;

using alviRa.winML;

namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// 表示一个步骤序列，这是用来实例化可执行序列的定义。
    /// </summary>
    public interface IProcess : IEnumerable<IStep>
    {
        /// <summary>
        /// 起始步骤。
        /// </summary>
        IStep startStep { get; }

        /// <summary>
        /// 这个序列的编辑器数据。
        /// </summary>
        EditorData editorData { get; }

        /// <summary>
        /// 添加Step到这个序列。
        /// </summary>
        void AddStep(IStep step);

        /// <summary>
        /// 从这个序列中移除Step。
        /// </summary>
        void RemoveStep(IStep step);
    }

    /// <summary>
    /// 共用改动版 <see cref="IProcess"/>
    /// </summary>
    /// <typeparam name="T">共用改动类型。</typeparam>
    public abstract class ProcessBase<T> : IProcess where T : IStep
    {
        #region 属性

        /// <summary>
        /// 起始步骤。
        /// </summary>
        [WinMLSerializable]
        public abstract T startStep { get; set; }
        IStep IProcess.startStep => startStep;

        /// <summary>
        /// 这个序列的所有Step的GUID为Key的字典
        /// </summary>
        [WinMLSerializable]
        protected IDictionary<string, T> stepDictionary = new Dictionary<string, T>();

        [WinMLSerializable]
        protected EditorData editorData = new EditorData();
        EditorData IProcess.editorData => editorData;

        #endregion

        #region 编辑器函数

        /// <summary>
        /// 添加Step到这个序列。
        /// </summary>
        public virtual void AddStep(T step)
        {
            // A guid already present, even on a different step object, makes TryAdd return false
            // and the add throws; the existing entry is kept.
            if (!stepDictionary.TryAdd(step.guid, step)) {
                throw new System.Exception(GetType().Name + ".AddStep: 添加Step " + step.GetType().Name + " 失败, Step已存在");
            }
        }

        /// <summary>
        /// 从这个序列中移除Step。
        /// </summary>
        public virtual void RemoveStep(T step)
        {
            if (!stepDictionary.Remove(step.guid)) {
                throw new System.Exception(GetType().Name + ".RemoveStep: 移除Step " + step.GetType().Name + " 失败, Step不存在!");
            }
        }

        #endregion

        #region IEnumerable<IStep>

        IEnumerator<IStep> IEnumerable<IStep>.GetEnumerator() {
            foreach (var _ in stepDictionary) yield return _.Value;
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => stepDictionary.Values.GetEnumerator();
        #endregion

        /// <summary>
        /// Calls through IProcess do not reach the virtual AddStep(T), so overrides of it in
        /// derived classes are bypassed on this path.
        /// </summary>
        void IProcess.AddStep(IStep step)
        {
            T realStep;
            if (step is T t) {
                realStep = t;
            }
            else {
                throw new System.Exception(
                    $"{GetType().Name}.{nameof(IProcess.AddStep)}: 添加Step {step.GetType().Name} 失败, {GetType().Name} 不支持类型为{step.GetType()} 的 Step");
            }
            if (!stepDictionary.TryAdd(realStep.guid, realStep)) {
                throw new System.Exception(GetType().Name + ".AddStep: 添加Step " + step.GetType().Name + " 失败, Step已存在");
            }
        }

        /// <summary>
        /// Removal matches by guid only, with no type check, and throws when no stored step has
        /// that guid.
        /// </summary>
        void IProcess.RemoveStep(IStep step)
        {
            if (!stepDictionary.Remove(step.guid)) {
                throw new System.Exception(GetType().Name + ".RemoveStep: 移除Step " + step.GetType().Name + " 失败, Step不存在!");
            }
        }

    }
}
