using System.Collections.Generic;
using UnityEngine;

namespace alviRa.Unity
{
    /// <summary>
    /// 运行协程的载体
    /// </summary>
    internal class CoroutineOwner : MonoBehaviour
    {
        private bool destroying = false;
        private List<Coroutine> coroutineList;

        /// <summary>
        /// 添加协程
        /// </summary>
        /// <param name="coroutine"></param>
        public void AddCoroutine(Coroutine coroutine)
        {
            // Handles are kept once each; the finish handler removes them so the list holds only
            // live routines. A routine that already ended never raises it, so it is not kept.
            if (!coroutine.running) return;
            if (coroutineList.Contains(coroutine)) return;

            coroutineList.Add(coroutine);
            coroutine.onFinished += () =>
            {
                if (destroying) return;

                coroutineList.Remove(coroutine);
            };
        }

        /// <summary>
        /// 在Awake中初始化协程列表
        /// </summary>
        private void Awake()
        {
            coroutineList = new List<Coroutine>();
        }

        /// <summary>
        /// 当gameObject销毁时会调用该方法用来强制指定协程的停止
        /// </summary>
        private void OnDestroy()
        {
            // Set first so the finish handlers raised by Stop below do not change the list while
            // it is being looped over.
            destroying = true;

            // Awake may not have run for this component, in which case the list is still null.
            if (coroutineList == null) return;

            foreach (var coroutine in coroutineList)
            {
                coroutine.Stop();
            }
        }
    }
}
