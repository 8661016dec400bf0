/*
 * Gives a field or property one read/write interface through getter and setter delegates. Set
 * dataObject to the instance first: every read or write of value passes dataObject to the
 * delegate.
 */
using System;
using System.Reflection;

namespace alviRa.winML
{
    /// <summary>
    /// 可序列化成员的信息, 通过 dataObject 读写其当前值
    /// </summary>
    public abstract class SerializableDataInfo
    {
        private readonly Func<object, object> getter;
        private readonly Action<object, object> setter;

        public object dataObject { get; set; }
        public string name { get; }
        public object value
        {
            get => getter(dataObject);
            set => setter(dataObject, value);
        }

        protected SerializableDataInfo(string name, Func<object, object> getter, Action<object, object> setter)
        {
            this.name = name;
            this.getter = getter;
            this.setter = setter;
        }
    }

    public class SerializableFieldInfo : SerializableDataInfo
    {
        /// <summary>
        /// FieldInfo.GetValue and SetValue bind directly as the delegates, so a static field works
        /// with a null dataObject.
        /// </summary>
        public SerializableFieldInfo(FieldInfo fieldInfo) : base(fieldInfo.Name, fieldInfo.GetValue, fieldInfo.SetValue)
        {
        }
    }

    public class SerializablePropertyInfo : SerializableDataInfo
    {
        /// <summary>
        /// This binds the index-free overloads GetValue(object) and SetValue(object, object), so
        /// indexed properties cannot be read or written this way.
        /// </summary>
        public SerializablePropertyInfo(PropertyInfo propertyInfo) : base(propertyInfo.Name, propertyInfo.GetValue, propertyInfo.SetValue)
        {
        }
    }
}
