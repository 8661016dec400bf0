using UnityEngine;

namespace alviRa.Unity {
    /// <summary>
    /// 向量工具
    /// </summary>
    public static class VectorUtility {
        /// <summary>
        /// The perpendicular (-y, x): direction turned 90° counter-clockwise, same length.
        /// </summary>
        public static Vector2 VerticalDirectionRight(Vector2 direction) => new(-direction.y, direction.x);
        /// <summary>
        /// 从 from 到 to 的有向角（逆时针为正），范围 (-180°, 180°]
        /// </summary>
        public static float Angle(Vector2 from, Vector2 to) =>
            Mathf.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * Mathf.Rad2Deg;
    }
}
