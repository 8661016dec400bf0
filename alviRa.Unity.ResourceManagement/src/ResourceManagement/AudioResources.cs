/*
 * Gives the resource system an audio-clip view under one address prefix. Get reads a clip already
 * loaded by a manifest, and Load fetches one on demand.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace alviRa.Unity.ResourceManagement
{

    public class AudioResources : RuntimeResources<AudioClip>
    {

        public AudioResources( string addressPrefix) : base(addressPrefix) { }

        public AudioClip Get(string name) { return Resource.GetAsset<AudioClip>(addressPrefix + name); }

        public override Task<AudioClip> Load(string name) { return Resource.LoadAsset<AudioClip>(addressPrefix + name); }

    }

}
