/*
 * Describes one manifest entry: an address path, a resource kind and how many copies to prepare.
 * The factory methods give asset and singleton entries a count of 1 and multiton entries a count
 * of at least 1. The empty entry uses int.MinValue as its count, so the manifest loader can
 * recognise and skip it.
 */
using System;
namespace alviRa.Unity
{

    public enum ResourceType { Asset, SingletonGameObject, MultitonGameObject }

    public readonly struct ResourceEntry
    {

        public readonly int count;

        public readonly string path;

        public readonly ResourceType resourceType;

        /// <summary>
        /// Only the entry built by EmptyResourceEntry is empty, because the other constructors
        /// never store a count below 1.
        /// </summary>
        internal bool empty => count == int.MinValue;

        public static ResourceEntry EmptyResourceEntry() { return new ResourceEntry(int.MinValue); }

        public static ResourceEntry AssetResourceEntry( string path) { return new ResourceEntry(path, ResourceType.Asset); }

        public static ResourceEntry SingletonGameObjectResourceEntry( string path) { return new ResourceEntry(path, ResourceType.SingletonGameObject); }

        public static ResourceEntry MultitonGameObjectResourceEntry(string path, int number) { return new ResourceEntry(path, number); }

        internal ResourceEntry( string path, ResourceType resourceType)
        {

            this.path = path;

            count = 1;

            this.resourceType = resourceType;

        }

        /// <summary>
        /// Chains to the asset constructor with an empty path, then overwrites its count of 1 with
        /// the sentinel.
        /// </summary>
        private ResourceEntry(int count) : this(string.Empty, ResourceType.Asset) { this.count = count; }

        internal ResourceEntry( string path, int number)
        {

            if(number < 1) throw new Exception("ResourceEntry: number 不能少于1");

            this.path = path;

            count = number;

            resourceType = ResourceType.MultitonGameObject;

        }

        internal ResourceEntry Append(int number)
        {

            if(number < 1) throw new Exception("ResourceEntry.Append: number 不能少于1");

            // Builds a new multiton entry and leaves this readonly one unchanged. For example, a
            // count of 3 appended with 2 gives 5.
            return new ResourceEntry(path, count + number);

        }

        /// <summary>
        /// Hashes the path alone, so a null path makes this throw.
        /// </summary>
        public override int GetHashCode() { return path.GetHashCode(); }

        public override string ToString() { return string.Format("ResourceEntry: {0}-{1}-{2}", resourceType, path, count); }

    }

}
