/*
 * Declares a pool contract for UIComponent instances: push, release and recycle.
 */
using UnityEngine;

namespace alviRa.Unity.Modules.UI
{
    public interface IComponentPool
    {
        public void Push(UIComponent uiComponent);
        public void Release();

        public void Recycle();
    }
}
