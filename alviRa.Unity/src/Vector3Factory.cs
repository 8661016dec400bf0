using UnityEngine;

/// <summary>
/// Each factory names the components that take the shared value; the extra argument fills the
/// remaining one.
/// </summary>
public static class Vector3Factory
{
    /// <summary>
    /// 通过一个数值创建一个三维向量（x = value, y = value, z = value）
    /// </summary>
    public static Vector3 XYZFromValue(float value)
    {
        // XYZFromValue(2) gives (2, 2, 2).
        return new Vector3(value, value, value);
    }

    /// <summary>
    /// 通过一个数值和 z 分量创建一个三维向量（x = value, y = value, z = z）
    /// </summary>
    public static Vector3 XYFromValue(float value, float z)
    {
        // XYFromValue(2, 5) gives (2, 2, 5).
        return new Vector3(value, value, z);
    }

    /// <summary>
    /// 通过一个数值和 y 分量创建一个三维向量（x = value, y = y, z = value）
    /// </summary>
    public static Vector3 XZFromValue(float value, float y)
    {
        // XZFromValue(2, 5) gives (2, 5, 2).
        return new Vector3(value, y, value);
    }

    /// <summary>
    /// 通过一个数值和 x 分量创建一个三维向量（x = x, y = value, z = value）
    /// </summary>
    /// <param name="value">y 和 z 分量</param>
    /// <param name="x">x 分量</param>
    public static Vector3 YZFromValue(float value, float x)
    {
        // The argument order is value first, then x, even though x comes first in the result;
        // YZFromValue(2, 5) gives (5, 2, 2).
        return new Vector3(x, value, value);
    }

    /// <summary>
    /// 通过一个 Vector2 和 z 分量创建一个三维向量（x = value.x, y = value.y, z = z）
    /// </summary>
    public static Vector3 XYFromVector2(Vector2 value, float z)
    {
        // XYFromVector2((1, 2), 5) gives (1, 2, 5).
        return new Vector3(value.x, value.y, z);
    }

    /// <summary>
    /// 通过一个 Vector2（作为 x 和 z 分量）和 y 分量创建一个三维向量（x = value.x, y = y, z = value.y）
    /// </summary>
    public static Vector3 XZFromVector2(Vector2 value, float y)
    {
        // The Vector2's y becomes z; XZFromVector2((1, 2), 5) gives (1, 5, 2), which undoes GetXZ
        // when the same y is passed back.
        return new Vector3(value.x, y, value.y);
    }
}
