/*
 * Checks the resource layer against a temporary asset folder that the TempAssets field builds for
 * each test. The tests cover loading single assets, whole folders and locations, and loading a
 * manifest. They check that the singletons and pools it creates are served by Get, Destroy and
 * Release. They also check that the typed loaders join their prefix onto a name and load without a
 * manifest. Run steps frames until each task finishes, because the loads only complete on a later
 * frame.
 */
using System;
using System.Linq;
using alviRa.Unity;
using alviRa.Unity.ResourceManagement;
using UnityEngine;
using Xunit;
using static Tests.Resources.TempAssets;

namespace Tests.Resources
{
    public class ResourceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own freshly written
        /// folder, which Dispose deletes. The pairs are path then content, and the two text files
        /// are written b before a.
        /// </summary>
        private readonly TempAssets assets = new TempAssets(
            "Config.txt", "config",
            "Texts/b.txt", "beta",
            "Texts/a.txt", "alpha",
            "Sound/hit.wav", "",
            "Image/icon.png", "",
            "Panel.prefab", "Panel\n  Title",
            "Role/unit.prefab", "Unit");

        public void Dispose() => assets.Dispose();

        [Fact]
        public void LoadsAssetsOneByOneByFolderAndByLocationOnALaterFrame()
        {
            // The load has not finished when the call returns, so its result can only be read
            // after Run has stepped frames.
            var config = Resource.LoadAsset<TextAsset>("Config");
            Assert.False(config.IsCompleted);
            Assert.Equal("config", Run(config).text);

            var texts = Run(Resource.LoadAssets<TextAsset>("Texts"));
            // The expected alpha, beta order differs from the b-then-a write order, so the
            // folder's assets come back ordered by name.
            Assert.Equal(new[] { "alpha", "beta" }, texts.Select(t => t.text));

            var locations = Run(Resource.GetResourceLocationsAsync("Texts")).ToList();
            Assert.Equal(new[] { "a", "b" }, locations.Select(l => l.name));
            // Loading through the second location gives the very object the folder load returned,
            // so repeated loads share one instance.
            Assert.Same(texts[1], Run(Resource.LoadAsset<TextAsset>(locations[1])));
            // An unknown folder yields an empty sequence, not null or an error.
            Assert.Empty(Run(Resource.GetResourceLocationsAsync("Nothing")));
        }

        [Fact]
        public void ManifestLoadsAssetsSingletonsAndPoolsServedByGetDestroyAndRelease()
        {
            var manifest = new ResourceManifest();
            manifest.AddResourceEntry(ResourceEntry.EmptyResourceEntry());
            manifest.AddAssetEntry("Sound/hit");
            manifest.AddAssetEntry("Image/icon");
            manifest.AddAssetEntry("Missing");
            manifest.AddSingletonGameObjectEntry("Panel");
            manifest.AddMultitonGameObjectEntry("Role/unit", 1);
            // The two counts of 1 add up to a pool of 2, as the last test shows with 2 + 3 = 5.
            manifest.AddMultitonGameObjectEntry("Role/unit", 1);
            Run(Resource.LoadResourceManifest(manifest));

            Assert.Equal("hit", new AudioResources("Sound/").Get("hit").name);
            Assert.NotNull(new TextureResources("Image/").Get("icon"));
            Assert.Null(Resource.GetAsset<AudioClip>("Missing"));

            var panel = Resource.GetSingletonGameObject("Panel");
            Assert.True(panel.activeSelf);
            Resource.Destroy(panel);
            Assert.False(panel.activeSelf);
            // Destroy only deactivates a singleton, and a loader with an empty prefix still finds
            // it under its bare name.
            Assert.Same(panel, new PrefabResources("").Get("Panel"));

            var roles = new PrefabResources("Role/", true);
            var first = roles.Get("unit");
            var second = roles.Get("unit");
            // The pool holds 2, so this third Get makes an extra object, and the three are
            // distinct.
            var extra = roles.Get("unit");
            Assert.Equal(3, new[] { first, second, extra }.Distinct().Count());
            Resource.Destroy(second);
            Assert.False(second.activeSelf);
            // Destroying a pooled object hands it back, so the next Get returns that same object.
            Assert.Same(second, roles.Get("unit"));

            Run(Resource.Release());
            // After Release the singleton is destroyed, so Unity's bool conversion is false. The
            // pooled `first`, still handed out, stays alive, the pool no longer serves, and the
            // asset is unloaded.
            Assert.False(panel);
            Assert.True(first);
            Assert.Null(roles.Get("unit"));
            Assert.Null(Resource.GetAsset<AudioClip>("Sound/hit"));
        }

        [Fact]
        public void TypedLoadersJoinTheirPrefixAndLoadWithoutAManifest()
        {
            var sound = new AudioResources("Sound/");
            // The / operator joins prefix and name: "Sound/" / "hit" gives "Sound/hit".
            Assert.Equal("Sound/hit", sound / "hit");
            Assert.Equal(1f, Run(sound.Load("hit")).length);
            Assert.IsAssignableFrom<Texture>(Run(new TextureResources("Image/").Load("icon")));

            var roles = new PrefabResources("Role/", true);
            var prefab = Run(roles.Load("unit"));
            var clone = Run(roles.Clone("unit"));
            // Clone instantiates the loaded prefab, so the copy gets Unity's "(Clone)" suffix and
            // is a different object.
            Assert.Equal("unit(Clone)", clone.name);
            Assert.NotSame(prefab, clone);
            // Cloning a name with no asset yields null, not an error.
            Assert.Null(Run(roles.Clone("none")));
        }

        [Fact]
        public void ManifestAddsUpPoolCountsAndRejectsATypeChange()
        {
            var manifest = new ResourceManifest();
            manifest.AddMultitonGameObjectEntry("Role/unit", 2);
            manifest.AddMultitonGameObjectEntry("Role/unit", 3);
            manifest.TryGetValue("Role/unit", out var entry);
            Assert.Equal(5, entry.count);
            // A path already entered as a multiton cannot be re-entered as a singleton, and a pool
            // count of 0 is rejected at construction. Both throw exactly Exception.
            Assert.Throws<Exception>(() => manifest.AddSingletonGameObjectEntry("Role/unit"));
            Assert.Throws<Exception>(() => ResourceEntry.MultitonGameObjectResourceEntry("Role/unit", 0));
        }
    }
}
