// Stand-in for Unity's StandaloneInputModule and the Input System's InputSystemUIInputModule: not the engine or the
// package; only the members this project calls. Both read the stand-in mouse (the standalone module directly, the
// Input System module through its point and left click actions) and hand the pointer to the event dispatch.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public partial class StandaloneInputModule : BaseInputModule
    {
        internal override void Process()
        {
            InputSystem.Mouse mouse = InputSystem.Mouse.current;
            ProcessPointer((Vector2)mouse.Read("position"), (float)mouse.Read("leftButton") > 0.5f);
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    public partial class InputSystemUIInputModule : BaseInputModule
    {
        public InputActionAsset actionsAsset { get; set; }
        public InputActionReference point { get; set; }
        public InputActionReference leftClick { get; set; }
        public InputActionReference scrollWheel { get; set; }

        // The module enables the actions it is given while it is enabled, as the package does.
        protected override void OnEnable()
        {
            point?.action.Enable();
            leftClick?.action.Enable();
            scrollWheel?.action.Enable();
        }

        protected override void OnDisable()
        {
            point?.action.Disable();
            leftClick?.action.Disable();
            scrollWheel?.action.Disable();
        }

        internal override void Process()
        {
            if (point == null) return;
            ProcessPointer(point.action.ReadValue<Vector2>(), leftClick != null && leftClick.action.ReadValue<float>() > 0.5f);
        }
    }
}
