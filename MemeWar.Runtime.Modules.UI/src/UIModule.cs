/*
 * Exposes static shortcuts that forward panel-open requests to the runtime's URP UI module, which
 * is looked up once and cached, and creates each panel object by loading the object at a path and
 * cloning it.
 */
using System;
using System.Threading.Tasks;
using alviRa.Unity.Modules.UI.URP;
using alviRa.Unity.ResourceManagement;
using UnityEngine;

namespace MemeWar.Runtime.Modules.UI
{
    public class UIModule : URPUIModule
    {
        /// <summary>
        /// Filled on first use by either static helper and reused afterwards; nothing here resets
        /// it.
        /// </summary>
        private static URPUIModule uiModule;
        public static async Task<T> OpenPanel<T>() where T : alviRa.Unity.Modules.UI.UIPanel, new()
        {
            return await (uiModule ??= alviRa.Unity.Runtime.GetModule<URPUIModule>()).OpenPanel<T>();
        }
        public static async Task<T> OpenPanelAndHide<T>() where T : alviRa.Unity.Modules.UI.UIPanel, new()
        {
            return await (uiModule ??= alviRa.Unity.Runtime.GetModule<URPUIModule>()).OpenPanelAndHide<T>();
        }
        protected override async Task<GameObject> CreateUIPanelObject(string path)
        {
            return await Resource.LoadGameObjectAndClone(path);
        }
    }
}
