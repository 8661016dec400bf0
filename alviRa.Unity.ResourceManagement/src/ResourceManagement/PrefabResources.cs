/*
 * Gives the resource system a prefab view under one address prefix. Get uses the multiton flag
 * fixed at construction to choose between the singleton lookup and the pool lookup, and both need
 * an earlier manifest load. Clone and Load go straight to Addressables; Clone also instantiates
 * the loaded prefab.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace alviRa.Unity.ResourceManagement
{

    public class PrefabResources : RuntimeResources<GameObject>
    {

        public bool multiton { get; private set; }

        public PrefabResources( string addressPrefix, bool multiton = false) : base(addressPrefix) { this.multiton = multiton; }

        public GameObject Get(string name)
        {

            if(!multiton) return Resource.GetSingletonGameObject(addressPrefix + name);

            return Resource.GetMultitonGameObject(addressPrefix + name);

        }

        public Task<GameObject> Clone(string name) { return Resource.LoadGameObjectAndClone(addressPrefix + name); }

        public override Task<GameObject> Load(string name) { return Resource.LoadGameObject(addressPrefix + name); }

    }

}
