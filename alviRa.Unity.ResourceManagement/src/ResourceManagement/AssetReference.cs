/*
 * Holds an object loaded through Addressables so that Release can later pass it to
 * Addressables.Release and drop that load.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
namespace alviRa.Unity.ResourceManagement
{

    internal readonly struct AssetReference
    {

        internal readonly Object unityObject;

        internal AssetReference(Object unityObject)
        {

            this.unityObject = unityObject;

        }

        public void Release()
        {

            Addressables.Release(unityObject);

        }

    }

}
