/*
 * Holds typeof results once, as static fields, for reuse within this assembly. The open generic
 * entries match only generic type definitions: typeof(List<>) is not equal to typeof(List<int>).
 * Compare them with GetGenericTypeDefinition() of a constructed type instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace alviRa.winML
{
    /// <summary>
    /// 常用类型缓存
    /// </summary>
    internal static class TypeCache
    {
        public static readonly Type intType = typeof(int);
        public static readonly Type boolType = typeof(bool);
        public static readonly Type longType = typeof(long);
        public static readonly Type floatType = typeof(float);
        public static readonly Type doubleType = typeof(double);
        public static readonly Type stringType = typeof(string);
        public static readonly Type objectType = typeof(object);
        public static readonly Type listOpenType = typeof(List<>);
        public static readonly Type dictionaryOpenType = typeof(Dictionary<,>);
        public static readonly Type ilistType = typeof(IList);
        public static readonly Type idictionaryType = typeof(IDictionary);
        public static readonly Type ilistGenericOpenType = typeof(IList<>);
        public static readonly Type idictionaryGenericOpenType = typeof(IDictionary<,>);
        /// <summary>
        /// Every C# delegate type derives from MulticastDelegate, so an assignability test against
        /// it detects delegates.
        /// </summary>
        public static readonly Type multicastDelegateType = typeof(MulticastDelegate);
        public static readonly Type nullableOpenType = typeof(Nullable<>);
    }
}
