using UnityEngine.InputSystem;

namespace alviRa.Unity.Modules.Input
{
    /// <summary> 输入源 </summary>
    public abstract class InputActionSource
    {
        /// <summary> 所属Map名称 </summary>
        public string mapName { get; internal set; }
        
        /// <summary> Action名称 </summary>
        public string actionName { get; internal set; }
        
        /// <summary>
        /// Null until BindingAction; Enable and Disable do nothing while unbound.
        /// </summary>
        protected InputAction inputAction;

        /// <summary> 是否可开关 </summary>
        protected virtual bool disableable => true;

        /// <summary> 开启 </summary>
        public void Enable()
        {
            if (disableable)
                inputAction?.Enable();
        }

        /// <summary> 关闭 </summary>
        public void Disable()
        {
            if (disableable)
                inputAction?.Disable();
        }

        public virtual void BindingAction(InputAction inputAction)
        {
            this.inputAction = inputAction;
            // Binding enables the action at once, so a bound source is live even if Disable was
            // called before binding.
            inputAction.Enable();
        }
    }
}
