/*
 * Base for an input module: subclasses register sources, directly or through groups, before
 * Initialize runs. Initialize wires the scene's UI input module and a mouse-position action, then
 * loads an InputActionAsset from inputAssetAddress and binds each registered source to the action
 * named by its map and action names. Enable and Disable switch the UI module and all registered
 * sources together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using alviRa.Unity.ResourceManagement;

namespace alviRa.Unity.Modules.Input
{
    /// <summary> 输入事件管理器 </summary>
    public abstract class InputModuleBase : Module
    {
        public static readonly string defaultInputAssetAddress = "InputActionAsset";

        /// <summary>
        /// Subclasses override this to load a different asset address.
        /// </summary>
        public virtual string inputAssetAddress => defaultInputAssetAddress;

        public IEnumerable<InputActionSource> inputActionSources => inputActionSourceList;

        /// <summary> 鼠标模块 </summary>
        public Mouse mouse => Mouse.current;

        /// <summary> 键盘模块 </summary>
        public Keyboard keyboard => Keyboard.current;

        /// <summary> UI模块 </summary>
        public UIInput uiInput { get; } = new UIInput();

        /// <summary> 屏幕点 </summary>
        public InputActionVector2 screenPoint { get; } = new InputActionVector2();

        /// <summary>
        /// screenPoint is not in this list, so Enable and Disable leave it on as BindingAction left
        /// it.
        /// </summary>
        private readonly List<InputActionSource> inputActionSourceList = new List<InputActionSource>();

        /// <summary> 开启使用 </summary>
        public void Enable()
        {
            // uiInput only has a module after Initialize, so call this afterwards.
            uiInput.Enable();
            foreach (InputActionSource inputActionSource in inputActionSourceList)
                inputActionSource.Enable();
        }

        /// <summary> 禁用 </summary>
        public void Disable()
        {
            uiInput.Disable();
            foreach (InputActionSource inputActionSource in inputActionSourceList)
                inputActionSource.Disable();
        }

        protected T CreateInputGroup<T>(string mapName) where T : InputGroup, new()
        {
            // The group's constructor runs before mapName is set, so the loop below copies the map
            // name onto every source it created.
            T inputGroup = new T();
            inputGroup.mapName = mapName;

            foreach (InputActionSource inputActionSource in inputGroup.inputActionSourceList)
            {
                inputActionSource.mapName = mapName;
                inputActionSourceList.Add(inputActionSource);
            }

            return inputGroup;
        }

        protected InputActionKey CreateInputActionKey(string mapName, string actionName) =>
            HandleInputActionSource(mapName, actionName, new InputActionKey());

        protected InputActionAxis CreateInputActionAxis(string mapName, string actionName) =>
            HandleInputActionSource(mapName, actionName, new InputActionAxis());
        protected InputActionVector2 CreateInputActionVector2(string mapName, string actionName) =>
            HandleInputActionSource(mapName, actionName, new InputActionVector2());

        // 内部实现

        protected override async Task Initialize()
        {
            InputSystemUIInputModule inputSystemUIInputModule =
                Runtime.eventSystem.inputModule as InputSystemUIInputModule;
            // When the EventSystem's module is another type, it is swapped via ReplaceInputModule.
            if (inputSystemUIInputModule == null)
                inputSystemUIInputModule = Runtime.eventSystem.ReplaceInputModule<InputSystemUIInputModule>();

            uiInput.Binding(inputSystemUIInputModule);
            screenPoint.BindingAction(new InputAction("PointerPoint", binding: "<Mouse>/position"));

            InputActionAsset inputActionAsset =
                await Resource.LoadAssetAndClone<InputActionAsset>(inputAssetAddress);
            // Only sources registered by now are bound; ones created later never get an action.
            foreach (InputActionSource inputActionSource in inputActionSourceList)
            {
                // With throwIfNotFound true, a missing map or action throws and stops binding the
                // remaining sources.
                InputActionMap inputActionMap = inputActionAsset.FindActionMap(inputActionSource.mapName, true);
                inputActionSource.BindingAction(inputActionMap.FindAction(inputActionSource.actionName, true));
            }
        }

        private T HandleInputActionSource<T>(string mapName, string actionName, T inputAction)
            where T : InputActionSource
        {
            // Same as InputGroup's helper but registers straight into this module's list.
            inputAction.mapName = mapName;
            inputAction.actionName = actionName;
            inputActionSourceList.Add(inputAction);

            return inputAction;
        }
    }
}
