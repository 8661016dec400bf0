/*
 * Exposes one float input action: GetValue polls the bound action, and onChanged is raised from
 * its performed callback once BindingAction has hooked it.
 */
using System;
using UnityEngine.InputSystem;

namespace alviRa.Unity.Modules.Input
{
    /// <summary> 轴向滑动 ( -1 ~ 1 ) </summary>
    public class InputActionAxis : InputActionSource
    {
        /// <summary> 监听滑动 ( -1 ~ 1 ) </summary>
        public event Action<float> onChanged;
        
        internal InputActionAxis() { }

        /// <summary> 获取 ( -1 ~ 1 ) </summary>
        public float GetValue()
        {
            if (inputAction != null)
                return inputAction.ReadValue<float>();
            // Until BindingAction assigns an action, polling returns 0.
            return 0f;
        }

        public override void BindingAction(InputAction inputAction)
        {
            base.BindingAction(inputAction);
            inputAction.performed += callbackContext => onChanged?.Invoke(callbackContext.ReadValue<float>());
        }

        public void Clear()
        {
            // Only drops subscribers; the performed hook stays on the action and invokes nothing.
            onChanged = null;
        }
    }
}
