/*
 * Static entry point for per-frame callbacks, delayed calls and repeating calls, all run by one
 * hidden FunctionUpdater component. Each Add wraps the delegate in a Function object in the
 * WaitForAdd state, builds a handle whose finishing calls the matching Remove method, and queues
 * the function. The function starts only when the FunctionUpdater next drains that queue. Remove
 * methods mark the function and queue it for deferred removal. Overloads that take an owner also
 * register the handle with a HandleOwner, so destroying the GameObject stops it.
 */
using System;
using UnityEngine;

namespace alviRa.Unity
{
    /// <summary>
    /// 运行时更新器，不要在被添加的函数内操作想要添加为更新函数的函数
    /// </summary>
    public static class Updater
    {
        /// <summary>
        /// 用于执行更新器系统的MonoBehaviour
        /// </summary>
        private static readonly FunctionUpdater functionUpdater;

        /// <summary>
        /// Runs on first use of Updater and creates a GameObject through the Unity API, so that
        /// first use must happen on the main thread. DontDestroyOnLoad keeps the updater alive
        /// across scene loads.
        /// </summary>
        static Updater()
        {
            GameObject gameObject = new GameObject("Updater");
            gameObject.hideFlags = HideFlags.HideInHierarchy;
            functionUpdater = gameObject.AddComponent<FunctionUpdater>();
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }


        //Update

        public static UpdateHandle AddUpdate(Action function)
        {
            return AddUpdate(_ => function());
        }

        public static UpdateHandle AddUpdate(Action<float> function)
        {
            return AddUpdateWithName(function, null);
        }

        public static UpdateHandle AddUpdateWithName(Action function, string name)
        {
            return AddUpdateWithName(_ => function(), name);
        }

        public static UpdateHandle AddUpdateWithName(Action<float> function, string name)
        {
            UpdateFunction updateFunction = new UpdateFunction(function);
            updateFunction.name = name;
            UpdateHandle handle = new UpdateHandle(updateFunction);
            // Queued, not running: the first call comes after the FunctionUpdater's next add pass
            // for update functions.
            functionUpdater.waitAddUpdateFunctionList.Add(updateFunction);
            return handle;
        }

        public static UpdateHandle AddUpdate(Action<float> function, GameObject owner)
        {
            // HandleOwner's Awake, which creates its list, and its OnDestroy run only on objects
            // that have been active, so an inactive owner is rejected up front.
            if (!owner.activeInHierarchy)
            {
                throw new Exception("[Updater.AddUpdate] 所有者必须处于完全激活状态才可以添加");
            }

            //给这个游戏对象添加一个协程拥有者
            if (!owner.TryGetComponent(out HandleOwner handleOwner))
            {
                handleOwner = owner.AddComponent<HandleOwner>();
            }

            //添加一个更新处理器到这个拥有者中
            UpdateHandle handle = AddUpdate(function);
            handleOwner.AddHandle(handle);
            return handle;
        }

        //LateUpdate

        public static LateUpdateHandle AddLateUpdate(Action function)
        {
            return AddLateUpdate(_ => function());
        }

        public static LateUpdateHandle AddLateUpdate(Action<float> function)
        {
            LateUpdateFunction lateUpdateFunction = new LateUpdateFunction(function);
            LateUpdateHandle handle = new LateUpdateHandle(lateUpdateFunction);
            // Late-update functions have their own queue and run from the FunctionUpdater's
            // LateUpdate.
            functionUpdater.waitAddLateUpdateFunctionList.Add(lateUpdateFunction);
            return handle;
        }

        public static LateUpdateHandle AddLateUpdate(Action<float> function, GameObject owner)
        {
            if (!owner.activeInHierarchy)
            {
                throw new Exception("[Updater.AddLateUpdate] 所有者必须处于完全激活状态才可以添加");
            }

            //给这个游戏对象添加一个协程拥有者
            if (!owner.TryGetComponent(out HandleOwner handleOwner))
            {
                handleOwner = owner.AddComponent<HandleOwner>();
            }

            //添加一个更新处理器到这个拥有者中
            LateUpdateHandle handle = AddLateUpdate(function);
            handleOwner.AddHandle(handle);
            return handle;
        }

        //DelayCall

        public static DelayCallHandle AddDelayCall(float delay, Action function)
        {
            DelayCallFunction delayCallFunction = new DelayCallFunction(delay, function);
            // The handle subscribes to the function's completion, so a delay call finishes its
            // handle right after it fires once.
            DelayCallHandle handle = new DelayCallHandle(delayCallFunction);
            functionUpdater.waitAddDelayCallFunctionList.Add(delayCallFunction);
            return handle;
        }

        public static DelayCallHandle AddDelayCall(float delay, Action function, GameObject owner)
        {
            if (!owner.activeInHierarchy)
            {
                throw new Exception("Updater.AddDelayCall: 协程所有者必须处于完全激活状态才可以添加");
            }

            //给这个游戏对象添加一个协程拥有者
            if (!owner.TryGetComponent(out HandleOwner handleOwner))
            {
                handleOwner = owner.AddComponent<HandleOwner>();
            }

            //添加一个更新处理器到这个拥有者中
            DelayCallHandle handle = AddDelayCall(delay, function);
            handleOwner.AddHandle(handle);
            return handle;
        }

        //RepeatCall

        public static RepeatCallHandle AddRepeatCall(float interval, Action function)
        {
            // The interval is checked against summed Time.deltaTime, so it is measured in scaled
            // seconds.
            RepeatCallFunction repeatCallFunction = new RepeatCallFunction(interval, function);
            RepeatCallHandle handle = new RepeatCallHandle(repeatCallFunction);
            functionUpdater.waitAddRepeatCallFunctionList.Add(repeatCallFunction);
            return handle;
        }

        public static RepeatCallHandle AddRepeatCall(float interval, Action function, GameObject owner)
        {
            if (!owner.activeInHierarchy)
            {
                throw new Exception("Updater.AddRepeatCall: 协程所有者必须处于完全激活状态才可以添加");
            }

            //给这个游戏对象添加一个协程拥有者
            if (!owner.TryGetComponent(out HandleOwner handleOwner))
            {
                handleOwner = owner.AddComponent<HandleOwner>();
            }

            //添加一个更新处理器到这个拥有者中
            RepeatCallHandle handle = AddRepeatCall(interval, function);
            handleOwner.AddHandle(handle);
            return handle;
        }


        //Remove
        internal static void RemoveUpdate(UpdateFunction function)
        {
            // The state change takes effect at once: the update loop skips the function for the
            // rest of the frame, and a pending add drops it. The function leaves the running list
            // only at the next remove pass.
            function.functionState = FunctionState.WaitForRemove;
            functionUpdater.waitRemoveUpdateFunctionList.Add(function);
        }

        internal static void RemoveLateUpdate(LateUpdateFunction function)
        {
            function.functionState = FunctionState.WaitForRemove;
            functionUpdater.waitRemoveLateUpdateFunctionList.Add(function);
        }

        internal static void RemoveDelayCall(DelayCallFunction function)
        {
            function.functionState = FunctionState.WaitForRemove;
            functionUpdater.waitRemoveDelayCallFunctionList.Add(function);
        }

        internal static void RemoveRepeatCall(RepeatCallFunction function)
        {
            function.functionState = FunctionState.WaitForRemove;
            functionUpdater.waitRemoveRepeatCallFunctionList.Add(function);
        }
    }
}
