/*
 * Declares a single Execute operation that receives a Unity Rect.
 */
using UnityEngine;

namespace alviRa.Unity.Rendering
{
    public interface IFixedAspectRenderExecutor
    {
        void Execute(Rect rect);
    }
}
