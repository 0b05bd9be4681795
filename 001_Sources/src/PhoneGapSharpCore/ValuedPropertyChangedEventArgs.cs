/*
 * Extends property-changed event arguments with the new value and a set of objects; the set starts
 * empty and, being a HashSet, holds each object only once.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.ComponentModel;

namespace PhoneGapSharpCore
{
    public class ValuedPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public virtual object Value { get; private set; }

        public HashSet<object> ObjectPath { get; set; }

        public ValuedPropertyChangedEventArgs(string propertyName, object value)
            : base(propertyName)
        {
            this.ObjectPath = new HashSet<object>();
            this.Value = value;
        }
    }
}
