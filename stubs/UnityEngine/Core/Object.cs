// Stand-in for Unity's UnityEngine.Object: not the engine; only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public partial class Object
    {
        private static int nextInstanceID = 1;
        private readonly int instanceID = nextInstanceID++;

        public string name { get; set; } = string.Empty;
        public HideFlags hideFlags { get; set; }

        /// <summary>Set once the object is destroyed: it then compares equal to null.</summary>
        internal bool destroyed;

        internal static bool IsAlive(Object o) => (object)o != null && !o.destroyed;

        public static implicit operator bool(Object o) => IsAlive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override int GetHashCode() => instanceID;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Destroyed at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            StandIn.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() => destroyed = true;

        /// <summary>
        /// Unity applies this only to a root object or a component on one, and warns otherwise;
        /// here a child or its component marks its root instead.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptAcrossLoads = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Clone(original, null, false);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Instantiate(original, position, rotation);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            t?.SetParent(parent, true);
            return clone;
        }

        public static Object Instantiate(Object original) => Clone(original, null, false);

        private static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");

            if (original is GameObject go)
            {
                return GameObject.CloneHierarchy(go, parent, worldPositionStays);
            }
            if (original is Component component)
            {
                GameObject clone = GameObject.CloneHierarchy(component.gameObject, parent, worldPositionStays);
                int index = component.gameObject.components.IndexOf(component);
                return clone.components[index];
            }

            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            // Unlike Unity, which copies only what it serializes, every instance field of a plain
            // Object is copied here, private ones included.
            CopyFields(original, copy, null, true);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// Copies the fields Unity would serialize (the stand-in's own fields too), pointing
        /// references into the copied hierarchy at their copies.
        /// </summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, bool all)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly && !engineType) continue;
                    if (!(all || engineType || field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsNotSerialized) continue;
                    field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        /// <summary>
        /// Lists and arrays that do not hold Objects, and any array when map is null, come back as
        /// the same reference, so source and clone share them; Unity's serialized copy gives the
        /// clone its own.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (map == null || value == null) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
