/*
 * Searches, collects and destroys the descendants of a Transform. The FindChildrenByTag overloads
 * differ in depth: the lazy iterators test only direct children, while the list-filling ones
 * recurse. Every recursive walk here is depth-first, handling a child and its whole subtree before
 * the next sibling, and the single-result finders stop at the first hit in that order. The private
 * iterators GetAllChildren and GetAllChildrenPath back the lazy recursive forms of GetChildren and
 * GetChildrenPath.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TransformExtension
{
    #region Assign Child By Tag

    /// <summary>
    /// This method is lazy and not recursive, and nothing runs until the result is enumerated.
    /// </summary>
    public static IEnumerable<Transform> FindChildrenByTag(this Transform transform, string tag)
    {
        foreach (Transform child in transform)
        {
            if (child.CompareTag(tag))
            {
                yield return child;
            }
        }
    }

    /// <summary>
    /// Appends to result without clearing it and recurses into every child whether it matched or
    /// not, so a tagged node under a tagged node is added after its parent.
    /// </summary>
    public static void FindChildrenByTag(this Transform transform, string tag, IList<Transform> result)
    {
        foreach (Transform child in transform)
        {
            if (child.CompareTag(tag))
            {
                result.Add(child);
            }

            FindChildrenByTag(child, tag, result);
        }
    }

    /// <summary>
    /// A tagged child without a T still yields null, so the sequence can contain null entries.
    /// </summary>
    public static IEnumerable<T> FindChildrenByTag<T>(this Transform transform, string tag) where T : Component
    {
        foreach (Transform child in transform)
        {
            if (child.CompareTag(tag))
            {
                yield return child.GetComponent<T>();
            }
        }
    }

    public static void FindChildrenByTag<T>(this Transform transform, string tag, IList<T> result) where T : Component
    {
        foreach (Transform child in transform)
        {
            if (child.CompareTag(tag))
            {
                result.Add(child.GetComponent<T>());
            }

            FindChildrenByTag(child, tag, result);
        }
    }

    /// <summary>
    /// With recursive set, a child's subtree is searched before its next sibling. If the first
    /// child has a tagged grandchild and the second child is itself tagged, the grandchild is
    /// returned.
    /// </summary>
    public static Transform FindChildByTag(this Transform self, string tag, bool recursive = false)
    {
        if (recursive)
        {
            foreach (Transform child in self)
            {
                if (child.CompareTag(tag))
                {
                    return child;
                }

                var target = FindChildByTag(child, tag, true);

                // Unity's bool conversion is false for null, so a fruitless subtree moves the loop
                // on to the next sibling.
                if (target)
                {
                    return target;
                }
            }
        }
        else
        {
            foreach (Transform child in self)
            {
                if (child.CompareTag(tag))
                {
                    return child;
                }
            }
        }

        return null;
    }

    public static T FindChildByTag<T>(this Transform self, string tag, bool recursive = false) where T : Component
    {
        if (recursive)
        {
            foreach (Transform child in self)
            {
                if (child.CompareTag(tag))
                {
                    // The first tagged child alvira even if it has no T, so null can be returned
                    // while a later match has T.
                    return child.GetComponent<T>();
                }

                var target = FindChildByTag<T>(child, tag, true);

                if (target)
                {
                    return target;
                }
            }
        }
        else
        {
            foreach (Transform child in self)
            {
                if (child.CompareTag(tag))
                {
                    return child.GetComponent<T>();
                }
            }
        }

        return null;
    }

    #endregion

    #region Find Child By Name

    /// <summary>
    /// Names are compared with C# string equality, which is ordinal and case-sensitive. Duplicate
    /// names resolve to the first one reached in depth-first order.
    /// </summary>
    public static Transform FindChildByName(this Transform transform, string name, bool recursive = false)
    {
        if (recursive)
        {
            foreach (Transform child in transform)
            {
                if (child.name == name)
                {
                    return child;
                }

                var target = FindChildByName(child, name, true);

                if (target)
                {
                    return target;
                }
            }
        }
        else
        {
            foreach (Transform child in transform)
            {
                if (child.name == name)
                {
                    return child;
                }
            }
        }

        return null;
    }

    #endregion

    #region Destroy All Children

    /// <summary>
    /// 销毁所有子节点
    /// </summary>
    public static void DestroyAllChildren(this Transform self)
    {
        // 如果 Application.isPlaying 为 true 采用异步销毁，否则同步销毁
        if (Application.isPlaying)
        {
            foreach (Transform child in self)
            {
                // Destroy only marks objects for removal at the end of the frame, so the children
                // stay in place while this enumeration runs.
                Object.Destroy(child.gameObject);
            }
        }
        else
        {
            // DestroyImmediate detaches the child at once and shifts the rest down, so the loop
            // keeps removing index 0 until none remain.
            while (self.childCount > 0)
            {
                Object.DestroyImmediate(self.GetChild(0).gameObject);
            }
        }
    }
    #endregion

    #region Get Child
    /// <summary>
    /// 获取所有子节点
    /// </summary>
    /// <param name="recursive">不勾选只包含一级节点、勾选后包含递归所有子节点</param>
    public static void GetChildren(this Transform self, IList<Transform> result, bool recursive = false)
    {
        // Only the recursive branch clears result; the non-recursive branch appends to whatever
        // the list already holds.
        if (recursive)
        {
            // 先清空集合
            result.Clear();
            // 开始递归获取子节点
            RecursiveGet(self, result);
        }
        else
        {
            foreach (Transform child in self)
            {
                result.Add(child);
            }
        }

        // The list is filled in pre-order. For children B (with child C) and D, result becomes B,
        // C, D.
        void RecursiveGet(Transform transform, IList<Transform> result)
        {
            foreach (Transform child in transform)
            {
                result.Add(child);
                // 递归
                RecursiveGet(child, result);
            }
        }
    }

    /// <summary>
    /// 获取所有子节点
    /// </summary>
    /// <param name="recursive">不勾选只包含一级节点、勾选后包含递归所有子节点</param>
    public static IEnumerable<Transform> GetChildren(this Transform self, bool recursive = false)
    {
        // Each nesting level adds one iterator, so a node at depth n passes through n iterators
        // before reaching the caller.
        if (recursive)
        {
            foreach (var child in self.GetAllChildren())
            {
                yield return child;
            }
        }
        else
        {
            foreach (Transform child in self)
            {
                yield return child;
            }
        }
    }


    /// <summary>
    /// 获取所有子节点的路径
    /// </summary>
    /// <param name="recursive">不勾选只包含一级节点、勾选后包含递归所有子节点</param>
    public static void GetChildrenPath(this Transform self, List<string> result, bool recursive = false)
    {
        if (recursive)
        {
            // 先清空集合
            result.Clear();
            // 开始递归获取子节点
            RecursiveGet(self, string.Empty, result);
        }
        else
        {
            foreach (Transform child in self)
            {
                result.Add(child.name);
            }
        }

        void RecursiveGet(Transform transform, string path, List<string> result)
        {
            foreach (Transform child in transform)
            {
                // The path starts empty and grows by each ancestor's name plus a slash, so B with
                // child C gives B and then B/C. The starting transform's own name is never
                // included.
                var childPath = path + child.name;
                result.Add(childPath);
                // 递归
                RecursiveGet(child, childPath + "/", result);
            }
        }
    }

    /// <summary>
    /// 获取所有子节点的路径
    /// </summary>
    /// <param name="recursive">不勾选只包含一级节点、勾选后包含递归所有子节点</param>
    public static IEnumerable<string> GetChildrenPath(this Transform self, bool recursive = false)
    {
        if (recursive)
        {
            foreach (var path in self.GetAllChildrenPath(string.Empty))
            {
                yield return path;
            }
        }
        else
        {
            foreach (Transform child in self)
            {
                yield return child.name;
            }
        }
    }

    private static IEnumerable<Transform> GetAllChildren(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            yield return child;

            foreach (var descendant in child.GetAllChildren())
            {
                yield return descendant;
            }
        }
    }

    /// <summary>
    /// The path is the prefix carried down the walk: empty for direct children, and the parent's
    /// path plus a slash below that.
    /// </summary>
    private static IEnumerable<string> GetAllChildrenPath(this Transform transform, string path)
    {
        foreach (Transform child in transform)
        {
            string currentPath = path + child.name;
            yield return currentPath;

            foreach (var descendantPath in child.GetAllChildrenPath(currentPath + "/"))
            {
                yield return descendantPath;
            }
        }
    }
    #endregion
}
