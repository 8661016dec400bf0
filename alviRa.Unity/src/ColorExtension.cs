using UnityEngine;

/// <summary>
/// 颜色扩展类。
/// </summary>
public static class ColorExtension
{
    /// <summary>
    /// 设置 Alpha 值。
    /// </summary>
    public static Color SetA(this Color self, float a)
    {
        // Color is a struct, so this edits the caller's copy and the changed value must be
        // returned; values outside 0 to 1 are stored unchanged.
        self.a = a;
        return self;
    }

    /// <summary>
    /// 设置 Red 值。
    /// </summary>
    public static Color SetR(this Color self, float r)
    {
        self.r = r;
        return self;
    }

    /// <summary>
    /// 设置 Green 值。
    /// </summary>
    public static Color SetG(this Color self, float g)
    {
        self.g = g;
        return self;
    }

    /// <summary>
    /// 设置 Blue 值。
    /// </summary>
    public static Color SetB(this Color self, float b)
    {
        self.b = b;
        return self;
    }
}
