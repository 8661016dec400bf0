/*
 * Acts as a static store for resources loaded through Addressables. LoadResourceManifest walks a
 * manifest and fills three dictionaries keyed by address: loaded assets, one hidden instance per
 * singleton prefab, and one GameObjectPool per multiton prefab. The Get methods read these stores
 * synchronously and log an error for a path that was never loaded, while the Load methods bypass
 * the stores. Destroy sends flagged objects back for reuse, and Release empties all three stores
 * before asking Unity to unload unused assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using Object = UnityEngine.Object;
namespace alviRa.Unity.ResourceManagement
{

    public static class Resource
    {

        private static readonly Dictionary<string, AssetReference> assetDictionary = new Dictionary<string, AssetReference>();
        private static readonly Dictionary<string, GameObject> singletonGameObjectDictionary = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, GameObjectPool> multitonGameObjectDictionary = new Dictionary<string, GameObjectPool>();
        /// <summary>
        /// Guards against a second manifest load running at the same time; it is reset when a load
        /// ends, also by an exception.
        /// </summary>
        private static bool loading;

        public static async Task LoadResourceManifest( ResourceManifest resourceManifest)
        {

            // Entries load one after another across awaits, so two overlapping calls could both
            // pass a ContainsKey check for the same path and then both try to Add it.
            if(loading) throw new Exception("Resource.LoadResourceManifest: 正在加载资源清单, 请等待加载完成后再调用");

            loading = true;

            try
            {

                foreach(var resourceEntry in resourceManifest)
                {

                    // Skips the sentinel entry made by ResourceEntry.EmptyResourceEntry.
                    if(resourceEntry.empty) continue;

                    var path = resourceEntry.path;

                    switch(resourceEntry.resourceType)
                    {

                        case ResourceType.Asset:

                            // An asset already in the store is not loaded again. Inside the
                            // switch, continue moves on to the next manifest entry.
                            if(assetDictionary.ContainsKey(path)) continue;

                            var asyncOperationForAsset = Addressables.LoadAssetAsync<Object>(path);

                            var asset = await asyncOperationForAsset.Task;

                            // Unity's object test is false for null and for destroyed objects. The
                            // path is logged and left out of the store, so a later GetAsset for it
                            // logs an error.
                            if(!asset)
                            {

                                Debug.LogWarning("Resource.LoadResourceManifest: 无效的资产路径 " + path);

                                continue;

                            }

                            assetDictionary.Add(path, new AssetReference(asset));

                            break;

                        case ResourceType.SingletonGameObject:

                            if(singletonGameObjectDictionary.ContainsKey(path)) continue;

                            // The arguments are no parent, no world-space placement, and a tracked
                            // handle. Release later frees this single instance with
                            // Addressables.ReleaseInstance.
                            var asyncOperationForSingleton = Addressables.InstantiateAsync(path, null, false, true);

                            // Deactivates the new instance, so the singleton stays hidden until
                            // GetSingletonGameObject turns it on.
                            asyncOperationForSingleton.Completed += (handle) =>
                            {

                                if(handle.Result == null) return;

                                handle.Result.SetActive(false);

                            };

                            var singleton = await asyncOperationForSingleton.Task;

                            if(!singleton)
                            {

                                Debug.LogWarning("Resource.LoadResourceManifest: 无效的游戏对象(单例)路径 " + path);

                                continue;

                            }

                            // The hidden flag marks this as a singleton, so Resource.Destroy only
                            // deactivates it instead of destroying it.
                            var rofForSingleton = singleton.AddComponent<ResourceObjectFlag>();

                            rofForSingleton.hideFlags = HideFlags.HideInInspector;

                            rofForSingleton.isSingleton = true;

                            singletonGameObjectDictionary.Add(path, singleton);

                            break;

                        case ResourceType.MultitonGameObject:

                            // An existing pool is only topped up to this entry's count. For
                            // example, a pool holding 2 stored copies and an entry of 5 gains 3
                            // copies.
                            if(multitonGameObjectDictionary.TryGetValue(path, out var multiton))
                            {

                                multiton.Update(resourceEntry.count);

                                break;

                            }

                            // Only the prefab is loaded here; the new pool instantiates the
                            // entry's count of inactive copies from it.
                            var asyncOperationForMultiton = Addressables.LoadAssetAsync<GameObject>(path);

                            var original = await asyncOperationForMultiton.Task;

                            if(!original)
                            {

                                Debug.LogWarning("Resource.LoadResourceManifest: 无效的游戏对象路径 " + path);

                                continue;

                            }

                            multitonGameObjectDictionary.Add(path, new GameObjectPool(original, resourceEntry.count));

                            break;

                    }

                }

            }
            finally
            {

                // Also when an entry throws, so a later manifest load is not refused.
                loading = false;

            }

        }

        public static async Task<T> LoadAsset<T>(string path) where T : Object
        {

            var asyncOperation = Addressables.LoadAssetAsync<T>(path);

            return await asyncOperation.Task;

        }

        public static async Task<T> LoadAsset<T>(ResourceLocation resourceLocation) where T : Object
        {

            var asyncOperation = Addressables.LoadAssetAsync<T>(resourceLocation.resourceLocation);

            return await asyncOperation.Task;

        }

        public static async Task<IList<T>> LoadAssets<T>(string key) where T : Object
        {

            var asyncOperation = Addressables.LoadAssetsAsync<T>(key, null);

            return await asyncOperation.Task;

        }

        /// <summary>
        /// Returns the clone rather than the loaded original, and neither one enters any store.
        /// </summary>
        public static async Task<T> LoadAssetAndClone<T>(string path) where T : Object
        {

            var asyncOperation = Addressables.LoadAssetAsync<T>(path);

            return GameObject.Instantiate(await asyncOperation.Task);

        }

        /// <summary>
        /// Returns the component found on the loaded prefab itself, not on a copy of it.
        /// </summary>
        public static async Task<T> LoadGameObject<T>(string path) where T : UnityEngine.Component
        {

            var asyncOperation = Addressables.LoadAssetAsync<GameObject>(path);

            var original = await asyncOperation.Task;

            return original.GetComponent<T>();

        }

        public static async Task<T> LoadGameObjectAndClone<T>(string path) where T : UnityEngine.Component
        {

            var asyncOperation = Addressables.LoadAssetAsync<GameObject>(path);

            var original = await asyncOperation.Task;

            var cloned = GameObject.Instantiate(original);

            return cloned.GetComponent<T>();

        }

        public static async Task<GameObject> LoadGameObject(string path)
        {

            var asyncOperation = Addressables.LoadAssetAsync<GameObject>(path);

            return await asyncOperation.Task;

        }

        public static async Task<GameObject> LoadGameObjectAndClone(string path)
        {
            
            var asyncOperation = Addressables.LoadAssetAsync<GameObject>(path);

            var original = await asyncOperation.Task;

            // Returns null instead of instantiating when the load yields no prefab.
            return original ? GameObject.Instantiate(original) : null;

        }

        public static T GetMultitonGameObject<T>(string path) where T : UnityEngine.Component
        {

            // A missing path leaves GetMultitonGameObject returning null, and calling GetComponent
            // on that null throws.
            return GetMultitonGameObject(path).GetComponent<T>();

        }

        public static T GetSingletonGameObject<T>(string path) where T : UnityEngine.Component
        {

            return GetSingletonGameObject(path).GetComponent<T>();

        }

        public static T GetAsset<T>(string path) where T : Object
        {

            if(assetDictionary.TryGetValue(path, out var asset)) return asset.unityObject as T;

            Debug.LogError("Resource.GetAsset: 资产 " + path + " 未加载!");

            return null;

        }

        public static GameObject GetMultitonGameObject(string path)
        {

            // Pop creates a new copy when the stack is empty, so the count from the manifest is
            // not an upper limit.
            if(multitonGameObjectDictionary.TryGetValue(path, out var pool)) return pool.Pop();

            Debug.LogError("Resource.GetMultitonGameObject: 游戏对象 " + path + " 未加载!");

            return null;

        }

        public static GameObject GetSingletonGameObject(string path)
        {

            // Every call returns the same instance and activates it; a later Destroy on it only
            // deactivates it again.
            if(singletonGameObjectDictionary.TryGetValue(path, out var gameObject))
            {

                gameObject.SetActive(true);

                return gameObject;

            }

            Debug.LogError("Resource.GetSingletonGameObject: 游戏对象(单例) " + path + " 未加载!");

            return null;

        }

        public static async Task<IEnumerable<ResourceLocation>> GetResourceLocationsAsync(string key)
        {

            var resourceLocations = await Addressables.LoadResourceLocationsAsync(key, null).Task;

            // Each Addressables location is wrapped lazily, at the moment the returned sequence is
            // enumerated.
            return IterateResourceLocationsAsync(resourceLocations);

        }

        private static IEnumerable<ResourceLocation> IterateResourceLocationsAsync(IEnumerable<IResourceLocation> resourceLocations)
        {

            foreach(var resourceLocation in resourceLocations)

                yield return new ResourceLocation(resourceLocation);

        }

        /// <summary>
        /// Objects made by the store carry a ResourceObjectFlag and are kept for reuse; any other
        /// object is destroyed through Unity.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {

            var rof = gameObject.GetComponent<ResourceObjectFlag>();

            if(rof)
            {

                rof.Destroy();

                return;

            }

            GameObject.Destroy(gameObject);

        }

        /// <summary>
        /// The three stores are emptied first, so the unload at the end can also unload the assets
        /// whose references were dropped here.
        /// </summary>
        public static async Task Release()
        {

            foreach(var asset in assetDictionary) asset.Value.Release();
            assetDictionary.Clear();

            foreach(var singleton in singletonGameObjectDictionary) Addressables.ReleaseInstance(singleton.Value);
            singletonGameObjectDictionary.Clear();

            // Each pool destroys only its stored copies; copies handed out and not returned remain
            // in the scene.
            foreach(var multiton in multitonGameObjectDictionary) multiton.Value.Release();
            multitonGameObjectDictionary.Clear();

            await UnloadUnusedAssets();

        }

        public static async Task UnloadUnusedAssets()
        {

            // Passes the AsyncOperation from Resources.UnloadUnusedAssets to
            // Coroutine.WaitAsyncOperation and awaits the result.
            await Coroutine.WaitAsyncOperation(Resources.UnloadUnusedAssets());

        }

    }

}
