// Stand-in for Unity's Addressables package: not the package; only the members this project calls. Keys are
// addresses in the stand-in's asset folder (StandIn.assetFolder); a key naming a folder is a label for every
// asset in it, sorted by file name. Operations finish at the end of a later frame, on the frame thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    public static partial class Addressables
    {
        private static readonly HashSet<GameObject> instances = new HashSet<GameObject>();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            Later(key, () => AssetFolder.Load(Address(key), typeof(TObject)) is TObject asset ? asset : default);

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) =>
            Later(key, () =>
            {
                IList<TObject> assets = AssetFolder.LoadAll(Address(key), typeof(TObject)).OfType<TObject>().ToList();
                foreach (TObject asset in assets) callback?.Invoke(asset);
                return assets.Count > 0 ? assets : null;
            });

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            Later(key, () =>
            {
                if (!(AssetFolder.Load(Address(key), typeof(GameObject)) is GameObject prefab)) return null;
                GameObject instance = Object.Instantiate(prefab, parent, instantiateInWorldSpace);
                instances.Add(instance);
                return instance;
            });

        /// <summary>A folder gives one location per file in it, sorted by name; an asset gives its own; else none.</summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null) =>
            Later(key, () =>
            {
                string address = Address(key), folder = Path.Combine(StandIn.assetFolder, address);
                IEnumerable<string> ids = Directory.Exists(folder)
                    ? Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).Select(n => address + "/" + n)
                    : AssetFolder.Exists(address) ? new[] { address } : new string[0];
                return (IList<IResourceLocation>)ids.Select(id => (IResourceLocation)new Location(id)).ToList();
            });

        /// <summary>The stand-in keeps loaded assets for the run: releasing frees nothing.</summary>
        public static void Release<TObject>(TObject obj)
        {
        }

        /// <summary>Destroys an instance made by InstantiateAsync; false for any other object.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (!instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        private static string Address(object key) => key is IResourceLocation location ? location.InternalId : (string)key;

        private static AsyncOperationHandle<TObject> Later<TObject>(object key, Func<TObject> load)
        {
            AsyncOperationHandle<TObject> handle = new AsyncOperationHandle<TObject>();
            StandIn.FinishLater(() =>
            {
                TObject result = default;
                try
                {
                    result = load();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (result == null) Debug.LogError("InvalidKeyException: no asset for key " + Address(key));
                handle.Finish(result);
            });
            return handle;
        }

        private sealed class Location : IResourceLocation
        {
            public Location(string internalId) => InternalId = internalId;

            public string InternalId { get; }
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public partial interface IResourceLocation
    {
        string InternalId { get; }
    }
}
