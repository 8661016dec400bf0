/*
 * Wraps an Addressables location so it can be passed to Resource.LoadAsset, and exposes a name
 * taken from its InternalId. For example, an id ending in "Sounds/Click.wav" gives the name
 * "Click".
 */
using System.IO;
using UnityEngine.ResourceManagement.ResourceLocations;
namespace alviRa.Unity.ResourceManagement
{

    public readonly struct ResourceLocation
    {

        public readonly string name;
        internal readonly IResourceLocation resourceLocation;

        public ResourceLocation(IResourceLocation resourceLocation)
        {

            name = Path.GetFileNameWithoutExtension(resourceLocation.InternalId);
            
            this.resourceLocation = resourceLocation;

        }

        public override string ToString() { return name; }

    }

}
