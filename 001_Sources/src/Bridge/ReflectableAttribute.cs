/*
 * Declares an attribute that holds one settable Inherits flag and nothing else.
 */
using System;

namespace Bridge
{
    public class ReflectableAttribute : Attribute
    {
        public bool Inherits { get; set; }
    }
}
