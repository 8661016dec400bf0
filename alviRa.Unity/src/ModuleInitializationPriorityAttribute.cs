/*
 * Sets the initialization priority of a module class; Runtime initializes lower values first and
 * gives unmarked modules int.MinValue.
 */
using System;

namespace  alviRa.Unity
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ModuleInitializationPriorityAttribute : Attribute
    {
        internal int priority;

        public ModuleInitializationPriorityAttribute(int priority = 0)
        {
            this.priority = priority;
        }
    }
}
