/*
 * Attribute for classes, not inherited by subclasses, carrying an integer depth.
 */
using System;

namespace alviRa.Unity.Modules.UI;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class UIDepthAttribute : Attribute
{
    public UIDepthAttribute(int depth)
    {
        this.depth = depth;
    }

    public int depth;
}
