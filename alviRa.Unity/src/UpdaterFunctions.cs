/*
 * Function objects each carry one callback and a lifecycle state, and FunctionUpdater runs them
 * from its Unity Update and LateUpdate. Each kind has a running list and two pending lists. Add
 * and Remove calls only touch the pending lists, which are applied at the start of that kind's
 * pass, so callbacks that start or stop functions never change a list being enumerated. Update
 * handles delay calls first, then repeat calls, then update functions, so an update function added
 * by a delay call's callback starts in that same frame. The state moves from WaitForAdd to
 * Running, WaitForRemove and Removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace alviRa.Unity
{
    internal class DelayCallFunction : Function
    {
        private float delay;
        private readonly Action function;

        internal DelayCallFunction(float delay, Action function)
        {
            this.delay = delay;
            this.function = function;
        }

        internal override void Update(float deltaTime)
        {
            // Fires once the remaining delay reaches zero or below: 0.5 with 0.2-second frames
            // leaves 0.3, 0.1 and then -0.1, firing on the third update. A delay of zero fires on
            // the first update.
            delay -= deltaTime;
            if (delay > 0) return;
            function?.Invoke();
            // Updater creates a DelayCallHandle for every delay call, and that handle subscribes
            // here. Its Finish marks the function for removal, so later frames skip it.
            onCompleted.Invoke();
        }

        internal event Action onCompleted;
    }

    internal abstract class Function
    {
        public string name;

        /// <summary>
        /// Starts as WaitForAdd; only the add pass moves it to Running, and only Running functions
        /// are updated.
        /// </summary>
        internal FunctionState functionState = FunctionState.WaitForAdd;

        internal abstract void Update(float deltaTime);
    }

    internal class LateUpdateFunction : Function
    {
        private readonly Action<float> function;

        internal LateUpdateFunction(Action<float> function)
        {
            this.function = function;
        }

        internal override void Update(float deltaTime)
        {
            function?.Invoke(deltaTime);
        }
    }

    internal class RepeatCallFunction : Function
    {
        private float time;
        private readonly float interval;
        private readonly Action function;

        public RepeatCallFunction(float interval, Action function)
        {
            this.interval = interval;
            this.function = function;
        }

        internal override void Update(float deltaTime)
        {
            // Time accumulates from zero and resets to zero on firing, dropping any excess:
            // interval 1 with 0.4-second frames gives 0.4, 0.8 and 1.2, fires, then restarts at 0
            // rather than 0.2. An interval of zero or less fires every frame.
            time += deltaTime;

            if (time < interval)
            {
                return;
            }

            time = 0f;
            function?.Invoke();
        }
    }

    internal class UpdateFunction : Function
    {
        private readonly Action<float> function;

        internal UpdateFunction(Action<float> function)
        {
            this.function = function;
        }

        internal override void Update(float deltaTime)
        {
            function?.Invoke(deltaTime);
        }
    }

    /// <summary>
    /// Function 的更新器
    /// </summary>
    internal class FunctionUpdater : MonoBehaviour
    {
        /// <summary>
        /// Captured in Update and reused by LateUpdate in the same frame.
        /// </summary>
        private float deltaTime;

        internal readonly List<UpdateFunction> updateFunctionList = new List<UpdateFunction>();
        internal readonly List<UpdateFunction> waitAddUpdateFunctionList = new List<UpdateFunction>();
        internal readonly List<UpdateFunction> waitRemoveUpdateFunctionList = new List<UpdateFunction>();

        internal readonly List<LateUpdateFunction> lateUpdateFunctionList = new List<LateUpdateFunction>();
        internal readonly List<LateUpdateFunction> waitAddLateUpdateFunctionList = new List<LateUpdateFunction>();
        internal readonly List<LateUpdateFunction> waitRemoveLateUpdateFunctionList = new List<LateUpdateFunction>();

        internal readonly List<DelayCallFunction> delayCallFunctionList = new List<DelayCallFunction>();
        internal readonly List<DelayCallFunction> waitAddDelayCallFunctionList = new List<DelayCallFunction>();
        internal readonly List<DelayCallFunction> waitRemoveDelayCallFunctionList = new List<DelayCallFunction>();

        internal readonly List<RepeatCallFunction> repeatCallFunctionList = new List<RepeatCallFunction>();
        internal readonly List<RepeatCallFunction> waitAddRepeatCallFunctionList = new List<RepeatCallFunction>();
        internal readonly List<RepeatCallFunction> waitRemoveRepeatCallFunctionList = new List<RepeatCallFunction>();

        private void Update()
        {
            // Read once per frame, so every function in the pass gets the same scaled delta.
            deltaTime = Time.deltaTime;

            // Removals run before additions, so a function stopped while still queued is already
            // Removed when the add pass checks its state.
            RemoveDelayCallFunction();
            AddDelayCallFunction();
            UpdateDelayCallFunctionList();

            RemoveRepeatCallFunction();
            AddRepeatCallFunction();
            UpdateRepeatCallFunctionList();

            RemoveUpdateFunction();
            AddUpdateFunction();
            UpdateUpdateFunctionList();
        }

        private void LateUpdate()
        {
            RemoveLateUpdateFunction();
            AddLateUpdateFunction();
            UpdateLateUpdateFunctionList();
        }


        private void AddUpdateFunction()
        {
            AddFunction(waitAddUpdateFunctionList, updateFunctionList);
        }

        private void RemoveUpdateFunction()
        {
            RemoveFunction(waitRemoveUpdateFunctionList, updateFunctionList);
        }

        private void UpdateUpdateFunctionList()
        {
            UpdateFunction(updateFunctionList);
        }

        private void AddLateUpdateFunction()
        {
            AddFunction(waitAddLateUpdateFunctionList, lateUpdateFunctionList);
        }

        private void RemoveLateUpdateFunction()
        {
            RemoveFunction(waitRemoveLateUpdateFunctionList, lateUpdateFunctionList);
        }

        private void UpdateLateUpdateFunctionList()
        {
            UpdateFunction(lateUpdateFunctionList);
        }

        private void AddDelayCallFunction()
        {
            AddFunction(waitAddDelayCallFunctionList, delayCallFunctionList);
        }

        private void RemoveDelayCallFunction()
        {
            RemoveFunction(waitRemoveDelayCallFunctionList, delayCallFunctionList);
        }

        private void UpdateDelayCallFunctionList()
        {
            UpdateFunction(delayCallFunctionList);
        }

        private void AddRepeatCallFunction()
        {
            AddFunction(waitAddRepeatCallFunctionList, repeatCallFunctionList);
        }

        private void RemoveRepeatCallFunction()
        {
            RemoveFunction(waitRemoveRepeatCallFunctionList, repeatCallFunctionList);
        }

        private void UpdateRepeatCallFunctionList()
        {
            UpdateFunction(repeatCallFunctionList);
        }

        private void UpdateFunction<T>(List<T> runningFunctionList) where T : Function
        {
            foreach (T function in runningFunctionList)
            {
                // Skips functions stopped earlier in this frame, which stay in the list until the
                // next remove pass.
                if (function.functionState == FunctionState.Running)
                {
                    function.Update(deltaTime);
                }
            }
        }

        private void AddFunction<T>(List<T> waitAddFunctionList, List<T> runningFunctionList) where T : Function
        {
            foreach (T function in waitAddFunctionList)
            {
                // 检查状态防止异步带来的竞争问题
                if (function.functionState == FunctionState.WaitForAdd)
                {
                    // Reached only for functions that have not been stopped; one stopped before
                    // its first frame never gets here and never runs.
                    function.functionState = FunctionState.Running;
                    runningFunctionList.Add(function);
                }
            }

            waitAddFunctionList.Clear();
        }

        private void RemoveFunction<T>(List<T> waitRemoveFunctionList, List<T> runningFunctionList) where T : Function
        {
            foreach (T function in waitRemoveFunctionList)
            {
                // List.Remove returns false without error when the function never reached the
                // running list.
                runningFunctionList.Remove(function);
                function.functionState = FunctionState.Removed;
            }

            waitRemoveFunctionList.Clear();
        }
    }
}
