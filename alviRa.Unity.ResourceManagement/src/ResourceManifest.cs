/*
 * Collects resource entries keyed by path for Resource.LoadResourceManifest, which enumerates the
 * stored entries one by one. Adding a path a second time still leaves one entry: the two types
 * must match, a repeated asset or singleton entry is ignored, and multiton counts are added
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace alviRa.Unity
{

    public class ResourceManifest : IEnumerable<ResourceEntry>
    {

        internal readonly Dictionary<string, ResourceEntry> resourceEntryDictionary = new Dictionary<string, ResourceEntry>();

        public bool Contains( string path) { return resourceEntryDictionary.ContainsKey(path); }

        public bool TryGetValue( string path, out ResourceEntry resourceEntry) { return resourceEntryDictionary.TryGetValue(path, out resourceEntry); }

        public void AddSingletonGameObjectEntry( string path) { AddResourceEntry(ResourceEntry.SingletonGameObjectResourceEntry(path)); }

        public void AddMultitonGameObjectEntry( string path, int number) { AddResourceEntry(ResourceEntry.MultitonGameObjectResourceEntry(path, number)); }

        public void AddAssetEntry( string path) { AddResourceEntry(ResourceEntry.AssetResourceEntry(path)); }

        public void AddResourceEntries( IEnumerable<ResourceEntry> resourceEntries)
        {

            foreach(var resourceEntry in resourceEntries) AddResourceEntry(resourceEntry);

        }

        public void AddResourceEntry( ResourceEntry resourceEntry)
        {

            // A repeated path with a different type throws. A multiton entry of 3 added to an
            // existing one of 2 becomes a single entry of 5 through Append. A repeated asset or
            // singleton entry leaves the manifest unchanged.
            if(resourceEntryDictionary.TryGetValue(resourceEntry.path, out var oldResourceEntry))
            {

                if(resourceEntry.resourceType != oldResourceEntry.resourceType)

                    throw new Exception(string.Format("{0}.{1}: 资源 {2} 已经存在于资源清单中, 其类型为 {3}, 但新添加的该资源类型为 {4}!", nameof(ResourceManifest), nameof(AddResourceEntry), resourceEntry.path, oldResourceEntry.resourceType, resourceEntry.resourceType));

                if(resourceEntry.resourceType == ResourceType.MultitonGameObject) resourceEntryDictionary[resourceEntry.path] = resourceEntry.Append(oldResourceEntry.count);

                return;

            }

            resourceEntryDictionary.Add(resourceEntry.path, resourceEntry);

        }

        /// <summary>
        /// Both enumerators yield the stored entries, one for each distinct path.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return resourceEntryDictionary.Values.GetEnumerator(); }

        IEnumerator<ResourceEntry> IEnumerable<ResourceEntry>.GetEnumerator() { return resourceEntryDictionary.Values.GetEnumerator(); }

    }

}
