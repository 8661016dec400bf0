using UnityEngine;

public static class Vector2Extension
{
    /// <summary>
    /// x 除以 y
    /// </summary>
    public static float XDividedByY(this Vector2 self)
    {
        return self.x / self.y;
    }
}
