using System;
using UnityEngine;

namespace alviRa.Unity
{
    /// <summary>
    /// 标记在所有 Module 初始化后由 Runtime 调用的静态无参方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public class RuntimeInitializeMethodAttribute : Attribute
    {
        internal RuntimeInitializeLoadType loadType;

        /// <summary>
        /// Lower values run earlier.
        /// </summary>
        internal int priority;

        public RuntimeInitializeMethodAttribute(RuntimeInitializeLoadType loadType, int priority = 0)
        {
            this.loadType = loadType;
            this.priority = priority;
        }
    }
}
