/*
 * Attribute for classes, not inherited by subclasses, carrying one path string.
 */
using System;

namespace alviRa.Unity.Modules.UI;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class UIPathAttribute : Attribute
{
    public UIPathAttribute(string path)
    {
        this.path = path;
    }

    public string path;
}
