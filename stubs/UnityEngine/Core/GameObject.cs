// Stand-in for Unity's UnityEngine.GameObject: not the engine; only the members this project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        /// <summary>Every live object of the scene (assets such as loaded prefabs are not in it).</summary>
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();

        /// <summary>Set by the asset loader while it builds prefab assets: those get no messages.</summary>
        [ThreadStatic] internal static bool buildingAsset;

        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset;
        internal bool keptAcrossLoads;
        private bool active = true;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag that is not defined in the
        /// project's tag list is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any integer is stored as the layer here; Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, !Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t)))
        {
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
            }
        }

        private GameObject(string name, bool plainTransform)
        {
            this.name = name;
            isAsset = buildingAsset;
            Transform transform = plainTransform ? new Transform() : new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            if (!isAsset) sceneObjects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Objects that take part in the frame loop's messages.</summary>
        internal bool live => !isAsset && activeInHierarchy;

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (active == value) return;
            List<(GameObject, bool)> before = SnapshotLive();
            active = value;
            ApplyLive(before);
        }

        internal List<(GameObject, bool)> SnapshotLive()
        {
            List<GameObject> hierarchy = new List<GameObject>();
            CollectHierarchy(this, hierarchy);
            return hierarchy.ConvertAll(g => (g, g.live));
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to what a change of activity woke or put to sleep.</summary>
        internal static void ApplyLive(List<(GameObject, bool)> before)
        {
            foreach ((GameObject go, bool wasLive) in before)
            {
                if (wasLive == go.live) continue;
                foreach (Component component in go.components.ToArray())
                {
                    if (wasLive == false) Messages.Activate(component);
                    else if (component is Behaviour behaviour && behaviour.enabled) Messages.Send(component, "OnDisable");
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    RectTransform rect = new RectTransform();
                    rect.gameObject = this;
                    rect.Adopt(transform);
                    components[0] = rect;
                }
                return transform;
            }

            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);

            // A required component comes first, as the engine adds it.
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type type in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (type != null && GetComponent(type) == null) AddComponent(type);
                }
            }

            if (live) Messages.Activate(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component) && !component.destroyed) return component;
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => FindAll<T>(this, false, false).ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => FindAll<T>(this, includeInactive, true).ToArray();

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(FindAll<T>(this, includeInactive, true));
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found && found != null) return found;
            }
            return default;
        }

        private static List<T> FindAll<T>(GameObject root, bool includeInactive, bool children)
        {
            List<T> result = new List<T>();
            List<GameObject> hierarchy = new List<GameObject>();
            if (children) CollectHierarchy(root, hierarchy);
            else hierarchy.Add(root);
            foreach (GameObject go in hierarchy)
            {
                if (!includeInactive && children && !go.activeInHierarchy && !go.isAsset) continue;
                foreach (Component component in go.components)
                {
                    if (component is T t && !component.destroyed) result.Add(t);
                }
            }
            return result;
        }

        internal static void CollectHierarchy(GameObject root, List<GameObject> result)
        {
            result.Add(root);
            foreach (Transform child in root.transform.children)
            {
                CollectHierarchy(child.gameObject, result);
            }
        }

        /// <summary>Finds an active object of the scene by name, or by a path such as "A/B".</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in sceneObjects)
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            List<GameObject> hierarchy = new List<GameObject>();
            CollectHierarchy(this, hierarchy);
            bool wasLive = live;
            foreach (GameObject go in hierarchy)
            {
                bool goLive = wasLive && go.live;
                foreach (Component component in go.components.ToArray())
                {
                    if (goLive && component is Behaviour behaviour && behaviour.enabled && behaviour.awoken) Messages.Send(component, "OnDisable");
                }
            }
            foreach (GameObject go in hierarchy)
            {
                foreach (Component component in go.components.ToArray())
                {
                    if (component is Behaviour behaviour && behaviour.awoken) Messages.Send(component, "OnDestroy");
                    component.destroyed = true;
                }
                go.destroyed = true;
                sceneObjects.Remove(go);
            }
            transform.DetachFromParent();
        }

        internal void RemoveComponent(Component component)
        {
            if (component is Behaviour behaviour && behaviour.awoken)
            {
                if (live && behaviour.enabled) Messages.Send(component, "OnDisable");
                Messages.Send(component, "OnDestroy");
            }
            component.destroyed = true;
            components.Remove(component);
        }

        /// <summary>Instantiate: a deep copy of the hierarchy named "name(Clone)"; the copy is awoken once whole.</summary>
        internal static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays, string name = null)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyObjects(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source) CopyFields(source, pair.Value, map, false);
            }
            clone.name = name ?? original.name + "(Clone)";

            if (parent != null)
            {
                Vector3 position = original.transform.position;
                Quaternion rotation = original.transform.rotation;
                clone.transform.SetParent(parent, false);
                if (worldPositionStays)
                {
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                }
            }

            if (clone.live)
            {
                List<GameObject> hierarchy = new List<GameObject>();
                CollectHierarchy(clone, hierarchy);
                foreach (GameObject go in hierarchy)
                {
                    if (!go.live) continue;
                    foreach (Component component in go.components.ToArray()) Messages.Activate(component);
                }
            }
            return clone;
        }

        private static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map)
        {
            bool wasBuilding = buildingAsset;
            buildingAsset = false;
            GameObject copy = new GameObject(original.name, !(original.transform is RectTransform));
            buildingAsset = wasBuilding;
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.active = original.active;
            copy.hideFlags = original.hideFlags;
            map[original] = copy;
            map[original.transform] = copy.transform;
            for (int i = 1; i < original.components.Count; i++)
            {
                Component component = (Component)Activator.CreateInstance(original.components[i].GetType(), true);
                component.gameObject = copy;
                copy.components.Add(component);
                map[original.components[i]] = component;
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }
}
