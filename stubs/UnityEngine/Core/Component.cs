// Stand-in for Unity's Component, Behaviour and MonoBehaviour: not the engine; only the members this project calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [NonSerialized] private GameObject owner;

        public GameObject gameObject
        {
            // A destroyed component still returns its object here, while Unity throws
            // MissingReferenceException when a destroyed component's gameObject is read.
            get => owner;
            internal set => owner = value;
        }

        public Transform transform => owner.transform;

        public new string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => owner.GetComponentsInChildren(results);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            // Destroying a Transform here destroys its whole object; Unity refuses, logs an error
            // and keeps both.
            if (this is Transform)
            {
                owner.DestroyNow();
                return;
            }
            owner.RemoveComponent(this);
        }
    }

    public partial class Behaviour : Component
    {
        private bool m_Enabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!awoken || !gameObject.live) return;
                Messages.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.live;
    }

    public partial class MonoBehaviour : Behaviour
    {
    }

    /// <summary>Calls the engine's messages by name, private ones too, as Unity does.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string message)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, message), out MethodInfo method)) return method;
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == message && m.GetParameters().Length <= 1)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                cache[(type, message)] = method;
                return method;
            }
        }

        internal static bool Has(Component component, string message) => Find(component.GetType(), message) != null;

        internal static void Send(Component component, string message, object argument = null)
        {
            MethodInfo method = Find(component.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Awake once, then OnEnable if enabled: what a component meets on an active object.</summary>
        internal static void Activate(Component component)
        {
            if (!(component is Behaviour behaviour) || component.destroyed) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(component, "Awake");
            }
            if (behaviour.enabled && !component.destroyed && component.gameObject.live) Send(component, "OnEnable");
        }
    }
}
