/*
 * Adds or fetches components on a GameObject itself or on a descendant reached by a Transform.Find
 * path. The path-based add methods throw when the path finds nothing, while the path-based getters
 * return null instead.
 */
using UnityEngine;

public static class GameObjectExtension
{
    /// <summary>
    /// 尝试添加组件。
    /// </summary>
    public static T TryAddComponent<T>(this GameObject self) where T : Component
    {
        T component = self.GetComponent<T>();

        // Unity's overloaded bool test treats a destroyed component like a missing one, so either
        // case leads to a fresh add.
        if (!component)
        {
            component = self.AddComponent<T>();
        }

        return component;
    }

    /// <summary>
    /// 通过路径尝试添加组件。
    /// </summary>
    public static T TryAddComponent<T>(this GameObject self, string path) where T : Component
    {
        Transform transform = self.transform.Find(path);

        if (!transform)
        {
            throw new System.Exception($"GameObjectExtension.{nameof(TryAddComponent)}: 无法在游戏对象 {self.name} 中找到子物体 {path}, 添加组件失败");
        }

        T component = transform.GetComponent<T>();

        if (!component)
        {
            component = transform.gameObject.AddComponent<T>();
        }

        return component;
    }

    /// <summary>
    /// 通过路径添加组件。
    /// </summary>
    public static T AddComponent<T>(this GameObject self, string path) where T : Component
    {
        Transform transform = self.transform.Find(path);

        if (!transform)
        {
            throw new System.Exception($"GameObjectExtension.{nameof(AddComponent)}: 无法在游戏对象 {self.name} 中找到子物体 {path}, 添加组件失败");
        }

        // Adds without checking for an existing T, so calling it twice on the same path can leave
        // the child with two T components.
        return transform.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// 通过路径获取组件。
    /// </summary>
    public static T GetComponent<T>(this GameObject self, string path) where T : Component
    {
        // Delegates to the Transform overload below, which returns null both when the path is not
        // found and when the target has no T.
        return self.transform.GetComponent<T>(path);
    }

    /// <summary>
    /// 通过路径获取组件。
    /// </summary>
    public static T GetComponent<T>(this Transform self, string path) where T : Component
    {
        var transform = self.Find(path);

        return !transform ? null : transform.GetComponent<T>();
    }
}
