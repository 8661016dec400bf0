/*
 * Holds one static helper that wraps any angle in degrees onto a single turn.
 */
namespace alviRa.Unity {
    /// <summary>
    /// 角度工具
    /// </summary>
    public static class AngleUtility {
        /// <summary>
        /// 转为标准角度，范围 [0°, 360°)
        /// </summary>
        public static float GetStandardAngle(float angle) {
            angle %= 360f;
            // C# % keeps the dividend's sign, so -90 stays -90 and is shifted to 270, while 720
            // gives 0.
            return angle < 0f ? angle + 360f : angle;
        }
    }
}
