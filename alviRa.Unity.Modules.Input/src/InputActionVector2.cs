using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace alviRa.Unity.Modules.Input
{
    /// <summary> Vector2 滑动 </summary>
    public class InputActionVector2 : InputActionSource
    {
        /// <summary> 监听滑动</summary>
        public event Action<Vector2> onChanged;
        
        internal InputActionVector2() { }

        /// <summary> 获取</summary>
        public virtual Vector2 GetValue()
        {
            // Returns Vector2.zero until BindingAction has run.
            if (inputAction != null)
                return inputAction.ReadValue<Vector2>();
            return Vector2.zero;
        }

        public override void BindingAction(InputAction inputAction)
        {
            base.BindingAction(inputAction);
            // Uses performed, so onChanged fires on every value change while the control moves.
            inputAction.performed += callbackContext => onChanged?.Invoke(callbackContext.ReadValue<Vector2>());
        }

        public void Clear()
        {
            onChanged = null;
        }
    }
}
