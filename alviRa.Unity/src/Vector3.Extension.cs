using UnityEngine;

public static class Vector3Extension
{
    /// <summary>
    /// 设置 y 分量并返回新的向量
    /// </summary>
    public static Vector3 SetY(this Vector3 self, float y)
    {
        // Vector3 is a struct, so a new value is returned and the caller's vector is not changed.
        return new Vector3(self.x, y, self.z);
    }

    /// <summary>
    /// 组合 x 和 z 返回 Vector2
    /// </summary>
    public static Vector2 GetXZ(this Vector3 self)
    {
        // Drops y, putting z into the result's y; for example (1, 2, 3) gives (1, 3).
        return new Vector2(self.x, self.z);
    }
}
