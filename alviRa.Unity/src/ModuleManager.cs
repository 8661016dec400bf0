/*
 * Keeps module instances in the order Runtime adds them and finds one by type. The first lookup
 * for a type scans for the first instance assignable to it, so a base type matches a subclass, and
 * then caches that index.
 */
using System;
using System.Collections.Generic;

namespace alviRa.Unity
{
    internal class ModuleManager
    {
        private readonly List<Module> moduleList = new List<Module>();
        private readonly Dictionary<Type, int> moduleCacheDictionary = new Dictionary<Type, int>();

        public T GetModule<T>() where T : Module
        {
            if (moduleCacheDictionary.TryGetValue(typeof(T), out int index))
            {
                return moduleList[index] as T;
            }

            for (int i = 0; i < moduleList.Count; i++)
            {
                if (moduleList[i] is T module)
                {
                    // Cached indices stay valid because modules are only appended. Misses are not
                    // cached, so lookups repeat the scan until a match exists.
                    moduleCacheDictionary.Add(typeof(T), i);
                    return module;
                }
            }

            return null;
        }

        internal void AddModule<T>(T module) where T : Module
        {
            moduleList.Add(module);
        }

        internal void EnsureCapacity(int capacity)
        {
            moduleList.Capacity = capacity;
            moduleCacheDictionary.EnsureCapacity(capacity);
        }
    }
}
