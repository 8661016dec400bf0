// Stand-in for Unity's Input System actions (UnityEngine.InputSystem.InputAction): not the package; only the
// members this project calls. An enabled action reads its bindings from the stand-in devices (Keyboard.current,
// Mouse.current) whenever one of them changes, and runs started, performed and canceled as Unity does for its
// type: Button on press and release, Value on actuation, each change and return to rest, PassThrough on each change.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public partial struct InputBinding
    {
        public string name;
        public string path;
        public bool isComposite;
        public bool isPartOfComposite;
    }

    public partial class InputAction
    {
        private static readonly List<InputAction> enabledActions = new List<InputAction>();

        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        private object lastValue;
        private bool inProgress;

        public string name { get; }
        public InputActionType type { get; }
        public IReadOnlyList<InputBinding> bindings => bindingList;
        public bool enabled { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) bindingList.Add(new InputBinding { path = binding });
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            lastValue = Read();
            enabledActions.Add(this);
        }

        /// <summary>An action in progress is canceled.</summary>
        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            enabledActions.Remove(this);
            if (!inProgress) return;
            inProgress = false;
            canceled?.Invoke(default);
        }

        public TValue ReadValue<TValue>() where TValue : struct => enabled && Read() is TValue value ? value : default;

        /// <summary>Called by the stand-in devices after each change of their state.</summary>
        internal static void OnDeviceChange()
        {
            foreach (InputAction action in enabledActions.ToArray())
            {
                if (action.enabled) action.Update();
            }
        }

        private void Update()
        {
            object value = Read();
            if (Equals(value, lastValue)) return;
            lastValue = value;
            CallbackContext context = new CallbackContext(value);
            if (type == InputActionType.PassThrough)
            {
                performed?.Invoke(context);
                return;
            }

            float magnitude = Magnitude(value);
            if (type == InputActionType.Button ? magnitude >= 0.5f : magnitude > 0f)
            {
                if (!inProgress)
                {
                    inProgress = true;
                    started?.Invoke(context);
                }
                else if (type == InputActionType.Button) return;
                performed?.Invoke(context);
            }
            else if (inProgress)
            {
                inProgress = false;
                canceled?.Invoke(context);
            }
        }

        /// <summary>The value of the most actuated binding: a control, or a 1D axis / 2D vector composite of buttons.</summary>
        private object Read()
        {
            object best = null;
            for (int i = 0; i < bindingList.Count; i++)
            {
                InputBinding binding = bindingList[i];
                if (binding.isPartOfComposite) continue;
                object value = binding.isComposite ? ReadComposite(i) : ReadControl(binding.path);
                if (value != null && (best == null || Magnitude(value) > Magnitude(best))) best = value;
            }
            return best;
        }

        private object ReadComposite(int index)
        {
            Dictionary<string, float> parts = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
            for (int i = index + 1; i < bindingList.Count && bindingList[i].isPartOfComposite; i++)
            {
                float pressed = ReadControl(bindingList[i].path) is float f ? f : 0f;
                parts[bindingList[i].name] = Math.Max(pressed, parts.GetValueOrDefault(bindingList[i].name));
            }
            float Part(string part) => parts.GetValueOrDefault(part);
            if (bindingList[index].path.EndsWith("Axis", StringComparison.OrdinalIgnoreCase)) return Part("positive") - Part("negative");
            Vector2 vector = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
            return vector.magnitude > 0f ? vector / vector.magnitude : vector;
        }

        /// <summary>"&lt;Keyboard&gt;/a", "&lt;Mouse&gt;/position"...: null when no stand-in device has the control.</summary>
        private static object ReadControl(string path)
        {
            int slash = path.IndexOf('/');
            if (slash < 0) return null;
            string device = path.Substring(0, slash).Trim('<', '>'), control = path.Substring(slash + 1);
            if (device.Equals("Keyboard", StringComparison.OrdinalIgnoreCase)) return Keyboard.current.Read(control);
            if (device.Equals("Mouse", StringComparison.OrdinalIgnoreCase) || device.Equals("Pointer", StringComparison.OrdinalIgnoreCase)) return Mouse.current.Read(control);
            return null;
        }

        private static float Magnitude(object value) => value is Vector2 vector ? vector.magnitude : value is float f ? Math.Abs(f) : 0f;

        public readonly partial struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(object value) => this.value = value;

            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }
    }
}
