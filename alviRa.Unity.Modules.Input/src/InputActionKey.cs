/*
 * Splits one button action into two InputKeyEvent channels: after BindingAction, the action's
 * started phase invokes onDown and its canceled phase invokes onUp.
 */
using UnityEngine.InputSystem;

namespace alviRa.Unity.Modules.Input
{
    /// <summary> 按键 </summary>
    public class InputActionKey : InputActionSource
    {
        /// <summary> 抬起 </summary>
        public InputKeyEvent onUp;

        /// <summary> 按下 </summary>
        public InputKeyEvent onDown;
        
        internal InputActionKey()
        {
            onUp = new InputKeyEvent("Up", this);
            onDown = new InputKeyEvent("Down", this);
        }
        
        public override void BindingAction(InputAction inputAction)
        {
            base.BindingAction(inputAction);
            inputAction.started += _ => onDown.Invoke();
            inputAction.canceled += _ => onUp.Invoke();
        }

        public void Clear()
        {
            // Empties both listener stacks but keeps the event objects, so the action hooks stay
            // valid.
            onUp.Clear();
            onDown.Clear();
        }
    }
}
