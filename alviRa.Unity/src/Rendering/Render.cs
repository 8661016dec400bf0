using UnityEngine;

namespace alviRa.Unity.Rendering
{
    /// <summary>
    /// 渲染模块
    /// </summary>
    public class Render
    {
        /// <summary>
        /// 屏幕模块
        /// </summary>
        public Screen screen { get; private set; } = new Screen();

        /// <summary>
        /// 渲染帧率
        /// </summary>
        public int fps
        {
            // Passes straight through to Application.targetFrameRate, so the platform rules apply.
            get => Application.targetFrameRate;
            set => Application.targetFrameRate = value;
        }
    }
}
