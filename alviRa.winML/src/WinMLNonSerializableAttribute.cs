using System;

namespace alviRa.winML{
    /// <summary>
    /// 不可序列化标签
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class WinMLNonSerializableAttribute : Attribute{}
}
