using UnityEngine;

namespace alviRa.Unity {
    /// <summary>
    /// 坐标系类型
    /// </summary>
    public enum CoordinateType {
        /// <summary>
        /// 屏幕显示方向
        /// </summary>
        View = 0,
        /// <summary>
        /// 标准数学有向坐标系
        /// </summary>
        Standard = 1,
    }
}
