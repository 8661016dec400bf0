/*
 * Drives every registered CoroutineCore once per frame from a single MonoBehaviour. Additions and
 * removals are staged in side lists and applied at the start of the next Update, removals first,
 * so the list being iterated never changes. Removed cores go back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alviRa.Unity
{
    internal class CoroutineUpdater : MonoBehaviour
    {
        /// <summary>
        /// 中转列表,目的是为了在协程更新的帧如果移除或者添加协程时不会出现列表遍历异常
        /// </summary>
        internal readonly List<CoroutineCore> runningList = new List<CoroutineCore>(4);
        internal readonly List<CoroutineCore> waitForAddList = new List<CoroutineCore>(4);
        internal readonly List<CoroutineCore> waitForRemoveList = new List<CoroutineCore>(4);

        private void Update()
        {
            //删除waitForRemoveList中的内核(真正的回收资源)
            RemoveFromRunningQueue();
            //将waitForAddList中的内核添加到runningList
            AddToRunningQueue();
            //执行每一个内核的update
            UpdateRunningQueue();
        }

        public void RemoveCoroutineCore(CoroutineCore coroutineCore) => waitForRemoveList.Add(coroutineCore);

        public void AddCoroutineCore(CoroutineCore coroutineCore)
        {
            //先尝试更新一次,如果协程执行完毕或者在协程中停止协程则外部传进来的协程依然处于未执行的状态,只能通过update
            var state = coroutineCore.Update();
            if (state == CoroutineState.Completed || state == CoroutineState.Stopped)
            {
                return;
            }

            waitForAddList.Add(coroutineCore);
        }
        private void AddToRunningQueue()
        {
            foreach (var coroutineCore in waitForAddList)
            {
                runningList.Add(coroutineCore);
            }

            waitForAddList.Clear();
        }
        private void RemoveFromRunningQueue()
        {
            foreach (var coroutineCore in waitForRemoveList)
            {
                // This does nothing for cores that never reached runningList, such as
                // nested-enumerator cores or cores that ended in their first step, but each one is
                // still released to the pool.
                runningList.Remove(coroutineCore);
                CoroutineCorePool.Push(coroutineCore);
            }

            waitForRemoveList.Clear();
        }
        private void UpdateRunningQueue()
        {
            for (int i = 0; i < runningList.Count; i++)
            {
                runningList[i].Update();
            }
        }
    }
}
