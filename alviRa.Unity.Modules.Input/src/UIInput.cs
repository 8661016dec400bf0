/*
 * Gives the UI event module its own runtime-built action asset, one UI map whose point, left-click
 * and scroll actions read the mouse, and switches that module on or off.
 */
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace alviRa.Unity.Modules.Input
{
    public class UIInput
    {
        private InputSystemUIInputModule inputSystemUIInputModule;

        /// <summary>
        /// Needs Binding first; before that the field is null.
        /// </summary>
        public void Enable() => inputSystemUIInputModule.enabled = true;

        public void Disable() => inputSystemUIInputModule.enabled = false;

        public void Binding(InputSystemUIInputModule inputSystemUIInputModule)
        {
            this.inputSystemUIInputModule = inputSystemUIInputModule;

            // A fresh asset per call, independent of the asset InputModuleBase loads.
            InputActionAsset inputActionAsset = UnityEngine.ScriptableObject.CreateInstance<InputActionAsset>();
            inputSystemUIInputModule.actionsAsset = inputActionAsset;

            InputActionMap inputActionMap = inputActionAsset.AddActionMap("UI");
            InputAction pointAction = inputActionMap.AddAction("Position", type: InputActionType.PassThrough,
                binding: "<Mouse>/position");
            InputAction leftClickAction =
                inputActionMap.AddAction("Click", type: InputActionType.PassThrough,
                    binding: "<Mouse>/leftButton");
            InputAction scrollWheelAction =
                inputActionMap.AddAction("ScrollWheel", type: InputActionType.PassThrough,
                    binding: "<Mouse>/scroll");

            inputSystemUIInputModule.point = InputActionReference.Create(pointAction);
            inputSystemUIInputModule.leftClick = InputActionReference.Create(leftClickAction);
            inputSystemUIInputModule.scrollWheel = InputActionReference.Create(scrollWheelAction);
            
            // Turning the component off and on makes Unity rerun OnDisable and OnEnable, if its
            // GameObject is active, now that the new actions are set.
            inputSystemUIInputModule.enabled = false;
            inputSystemUIInputModule.enabled = true;
        }
    }
}
