/*
 * Component that ties handles to a GameObject's lifetime: when the object is destroyed, it stops
 * every handle registered through AddHandle. Handles that finish on their own drop out of the list
 * through their onFinished callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alviRa.Unity
{
    /// <summary>
    /// 协程处理者，当所有者对象被销毁后，自动停止运行这个对象相关的所有协程处理器
    /// </summary>
    public class HandleOwner : MonoBehaviour
    {
        private bool destroying = false; //是否正在被销毁
        private List<Handle> handleList; //正在添加的处理器

        /// <summary>
        /// 为这个拥有者对象添加一个协程处理器
        /// </summary>
        public void AddHandle(Handle handle)
        {
            //不允许重复添加
            if (handleList.Contains(handle))
            {
                return;
            }

            handleList.Add(handle);

            //协程执行完毕后会将其移除
            handle.onFinished += () =>
            {
                //正在删除时无需操作
                if (destroying)
                {
                    // During OnDestroy each Stop triggers this callback; removing the handle here
                    // would change the list that the foreach is walking.
                    return;
                }

                handleList.Remove(handle);
            };
        }

        private void Awake()
        {
            // The list exists only after Awake. Updater's owner overloads require an active owner,
            // so Awake has already run when they call AddHandle.
            handleList = new List<Handle>();
        }

        private void OnDestroy()
        {
            destroying = true;

            //在脚本加载过程中有可能会被销毁
            if (handleList == null)
            {
                return;
            }

            //停止所有处理器的运行
            foreach (Handle handle in handleList)
            {
                handle.Stop();
            }
        }
    }
}
