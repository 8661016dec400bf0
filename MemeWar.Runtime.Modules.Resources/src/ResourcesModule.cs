/*
 * Static entry points for game assets: folder-prefixed prefab and audio groups, a UI folder
 * prefix, a card config address, and a helper that destroys objects through the resource library.
 */
using UnityEngine;
using alviRa.Unity.ResourceManagement;

namespace MemeWar.Runtime.Modules.Resources
{
    public class ResourcesModule
    {
        public static readonly string uiDirectory = "UI/";

        public static readonly string cardConfigAddress = "CardConfig";

        /// <summary>
        /// Each group is created once, on first use of the class; the boolean is set for role and
        /// effect but not card.
        /// </summary>
        public static PrefabResources role = new PrefabResources("Role/", true);

        public static PrefabResources card = new PrefabResources("Card/", false);

        public static PrefabResources effect = new PrefabResources("Effect/", true);

        public static AudioResources music = new AudioResources("Music/");

        public static AudioResources sound = new AudioResources("Sound/");

        public static AudioResources voice = new AudioResources("Voice/");

        /// <summary>
        /// Forwards straight to Resource.Destroy with no checks of its own.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            Resource.Destroy(gameObject);
        }
    }
}
