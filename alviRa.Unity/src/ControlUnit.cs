/*
 * Switchable unit whose Enable and Disable run the OnEnable and OnDisable hooks only when the
 * state really changes; a subclass can block disabling by overriding disableable. Release is
 * final: afterwards Enable and Disable return at once.
 */
namespace alviRa.Unity
{
    public class ControlUnit
    {
        public bool enabled { get; private set; } = false;
        protected virtual bool disableable => true;

        private bool released = false;
        protected internal Controller controller { get; internal set; } = null;

        public void Enable()
        {
            if (enabled || released) return;
            enabled = true;
            OnEnable();
        }

        public void Disable()
        {
            if (!enabled || released || !disableable) return;
            enabled = false;
            OnDisable();
        }

        public void Reenable()
        {
            Disable();
            Enable();
        }

        public void Release()
        {
            Disable();
            // When disableable is false, Disable above returns early, so this clears the flag
            // without running OnDisable.
            enabled = false;
            released = true;
            OnRelease();
        }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        protected virtual void OnRelease() { }
    }
}
