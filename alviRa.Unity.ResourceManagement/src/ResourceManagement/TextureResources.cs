/*
 * Gives the resource system a texture view under one address prefix. Get reads a texture already
 * loaded by a manifest, and Load fetches one on demand.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace alviRa.Unity.ResourceManagement
{

    public class TextureResources : RuntimeResources<Texture>
    {

        public TextureResources( string addressPrefix) : base(addressPrefix) { }

        public Texture Get(string name) { return Resource.GetAsset<Texture>(addressPrefix + name); }

        public override Task<Texture> Load(string name) { return Resource.LoadAsset<Texture>(addressPrefix + name); }

    }

}
