namespace alviRa.Unity {
    /// <summary>
    /// 角度范围类型
    /// </summary>
    public enum AngleRangeType {
        /// <summary>
        /// 全范围，范围为[0°, 360°)
        /// </summary>
        FullRange = 0,
        /// <summary>
        /// 半范围，范围为[0°, 180°]
        /// </summary>
        HalfRange = 1,
        /// <summary>
        /// 带符号半范围，范围为[-180°, 180°]
        /// </summary>
        SignedHalfRange = 2,
    }
}
