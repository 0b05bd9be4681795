/*
 * Marks a method as callable from script. CallerType names the ScriptCaller subclass that
 * ScriptCallableContainer creates to invoke it.
 */
using System;

namespace PhoneGapSharpCore
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ScriptCallableAttribute : Attribute
    {
        public Type CallerType { get; set; }

        public ScriptCallableAttribute()
        {
        }

        public ScriptCallableAttribute(Type type)
        {
            this.CallerType = type;
        }
    }
}
