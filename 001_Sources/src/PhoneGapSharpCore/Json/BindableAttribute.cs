/*
 * Defines an attribute that takes no arguments and may be applied only to properties.
 */
using System;
using Newtonsoft.Json;

using PhoneGapSharpCore.Extend;
using PhoneGapSharpCore.Document;

namespace PhoneGapSharpCore.Json
{
    [AttributeUsage(AttributeTargets.Property)]
    public class BindableAttribute : Attribute
    {
        public BindableAttribute()
        {

        }
    }
}
