/*
 * Creates on demand one hidden GameObject, kept across scene loads, that carries Unity's
 * EventSystem and a StandaloneInputModule. Reading inputModule and replacing it both enable first,
 * so the object always exists before it is used. ReplaceInputModule swaps the module on that same
 * object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace alviRa.Unity
{
    public class EventSystem
    {
        private bool enabled = false;

        private BaseInputModule _inputModule = null;
        public BaseInputModule inputModule => GetInputModule();


        public void Enable()
        {
            if (enabled) return;

            enabled = true;

            GameObject eventSystem = new GameObject("Event System");
            eventSystem.hideFlags = HideFlags.HideInHierarchy;

            // Fully qualified because this wrapper class is itself named EventSystem.
            eventSystem.AddComponent<global::UnityEngine.EventSystems.EventSystem>(); // 事件系统
            _inputModule = eventSystem.AddComponent<StandaloneInputModule>(); // 事件模块

            Object.DontDestroyOnLoad(eventSystem);
        }

        public T ReplaceInputModule<T>() where T : BaseInputModule
        {
            Enable();

            GameObject eventSystemGameObject = inputModule.gameObject;
            // Object.Destroy is deferred to the end of the frame, so both modules sit on the
            // object until then.
            Object.Destroy(inputModule);
            T newInputModule = eventSystemGameObject.AddComponent<T>();
            _inputModule = newInputModule;

            return newInputModule;
        }


        private BaseInputModule GetInputModule()
        {
            Enable();
            return _inputModule;
        }
    }
}
