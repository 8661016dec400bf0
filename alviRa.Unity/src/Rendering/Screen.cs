/*
 * Reports the window size from UnityEngine.Screen and a render size scaled by the fixed-aspect
 * renderer's ratios, and maps screen points into that render area. Subscribing to
 * onResolutionChanged lazily registers one Updater callback that compares the current resolution
 * with the last one seen; removing the last subscriber stops it.
 */
using UnityEngine;

namespace alviRa.Unity.Rendering
{
    public class Screen
    {
        public event System.Action<Vector2Int> onResolutionChanged
        {
            add { AddResolutionChangedEvent(value); }
            remove { RemoveResolutionChangedEvent(value); }
        }

        public int width => UnityEngine.Screen.width;
        public int height => UnityEngine.Screen.height;
        /// <summary>
        /// The int cast truncates the scaled size, e.g. a width of 1920 and a ratio of 0.75 give
        /// 1440.
        /// </summary>
        public int renderWidth => (int) (UnityEngine.Screen.width * fixedAspectRenderer.widthRatio);
        public int renderHeight => (int) (UnityEngine.Screen.height * fixedAspectRenderer.heightRatio);
        public float aspect => 1.0f * width / height;
        public float renderAspect => 1.0f * renderWidth / renderHeight;

        public bool fixedAspectEnabled { get; private set; }
        public Vector2Int resolution => new Vector2Int(width, height);
        public Vector2Int renderResolution => new Vector2Int(renderWidth, renderHeight);

        Vector2Int lastResolution;
        UpdateHandle? updateHandle;
        public void Refresh()
        {
            if (fixedAspectRenderer.enabled) fixedAspectRenderer.Update();
        }

        readonly FixedAspectRenderer fixedAspectRenderer = new FixedAspectRenderer();
        public void EnableFixedAspect(float aspect)
        {
            EnableFixedAspect(aspect, new DefaultFixedAspectRenderExecutor());
        }
        public void EnableFixedAspect(float aspect, IFixedAspectRenderExecutor fixedAspectRenderExecutor)
        {
            // Zero or negative aspects are rejected before any state changes, so a failed call
            // leaves the current mode untouched.
            if (aspect <= 0) throw new System.Exception("Screen.EnableFixedAspect: 参数 aspect 必须大于 0");
            fixedAspectEnabled = true;
            fixedAspectRenderer.Enable(aspect, fixedAspectRenderExecutor);
        }
        public void DisableFixedAspect()
        {
            fixedAspectEnabled = false;
            fixedAspectRenderer.Disable();
        }
        public Vector2 ScreenPointToRenderArea(Vector2 screenPoint)
        {
            if (fixedAspectRenderer.enabled)
            {
                // Offsets each axis by half the unused margin, treating the render area as
                // centred: a width of 1920 with a render width of 1440 gives x = 240.
                var x = (int) ((width - renderWidth) * 0.5f);
                var y = (int) ((height - renderHeight) * 0.5f);
                return screenPoint - new Vector2(x, y);
            }
            return screenPoint;
        }

        event System.Action<Vector2Int>? _onResolutionChanged;
        void AddResolutionChangedEvent(System.Action<Vector2Int> action)
        {
            _onResolutionChanged += action;
            // The ??= keeps one callback however many handlers subscribe; because lastResolution
            // starts at zero, its first run fires the event for any nonzero resolution.
            updateHandle ??= Updater.AddUpdate(() =>
            {
                if (resolution == lastResolution) return;
                lastResolution = resolution;
                _onResolutionChanged?.Invoke(lastResolution);
            });
        }
        void RemoveResolutionChangedEvent(System.Action<Vector2Int> action)
        {
            _onResolutionChanged -= action;
            // Once no handlers remain, the callback is stopped and the handle cleared, so a later
            // subscription registers a fresh one.
            if (updateHandle != null && (_onResolutionChanged == null || _onResolutionChanged.GetInvocationList().Length == 0))
            {
                updateHandle.Stop();
                updateHandle = null;
            }
        }
    }
}
