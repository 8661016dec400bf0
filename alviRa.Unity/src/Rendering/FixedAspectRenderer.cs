/*
 * Keeps rendering at a fixed aspect by shrinking the viewport and centring it, which leaves bars
 * on the spare sides. Enable subscribes to screen resolution changes and applies the current
 * resolution at once. Each change computes a normalized rect and hands it to the executor. Disable
 * restores the full-screen rect and unsubscribes.
 */
using System;
using UnityEngine;

namespace alviRa.Unity.Rendering
{
    public class FixedAspectRenderer
    {
        public bool enabled { get; private set; } = false;

        private float aspect;
        private IFixedAspectRenderExecutor fixedAspectRenderExecutor;


        public float widthRatio { get; private set; } = 1;
        public float heightRatio { get; private set; } = 1;

        public void Enable(float aspect, IFixedAspectRenderExecutor fixedAspectRenderExecutor)
        {
            // The check comes before the enabled test, so a bad aspect throws even when the
            // renderer is already enabled.
            if (aspect <= 0)
            {
                throw new Exception("FixedAspectRenderer.Enable: 参数 aspect 必须大于 0");
            }

            if (enabled)
            {
                // A second Enable keeps the first aspect and executor.
                return;
            }

            enabled = true;
            this.aspect = aspect;
            this.fixedAspectRenderExecutor = fixedAspectRenderExecutor;

            Runtime.render.screen.onResolutionChanged += OnResolutionChanged;
            OnResolutionChanged(Runtime.render.screen.resolution);
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }

            enabled = false;
            // Ratios and the camera rect go back to the full screen.
            widthRatio = heightRatio = 1;
            fixedAspectRenderExecutor.Execute(new Rect(0, 0, widthRatio, heightRatio));
            Runtime.render.screen.onResolutionChanged -= OnResolutionChanged;
        }

        /// <summary>
        /// Re-applies the rect for the current resolution without waiting for a change event.
        /// </summary>
        public void Update()
        {
            OnResolutionChanged(Runtime.render.screen.resolution);
        }

        private void OnResolutionChanged(Vector2Int newResolution)
        {
            // Divides the screen aspect by the target aspect: 1920x1080 with a 4/3 target gives
            // 1.778/1.333 = 1.333, so the width ratio is 0.75 and x is 0.125.
            float newAspect = (float) newResolution.x / newResolution.y / aspect;
            Rect rect;
            if (newAspect > 1)
            {
                heightRatio = 1;
                widthRatio = 1f / newAspect;
                rect = new Rect((1 - widthRatio) * 0.5f, 0, widthRatio, heightRatio);
            }
            else
            {
                // A taller screen, such as 1080x1920 with a 16/9 target, gives 0.5625/1.778 ≈
                // 0.316, so the height ratio is 0.316 and y is about 0.342.
                heightRatio = newAspect;
                widthRatio = 1;
                rect = new Rect(0, (1 - heightRatio) * 0.5f, widthRatio, heightRatio);
            }

            fixedAspectRenderExecutor.Execute(rect);
        }
    }
}
