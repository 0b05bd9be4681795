/*
 * Pairs a type with a set of property names; the constructor starts the set empty rather than
 * null.
 */
using System;
using System.Collections.Generic;

namespace PhoneGapSharpCore.Json
{
    public class DataContextFilter
    {
        public Type Type { get; set; }
        public HashSet<string> PropertyNames { get; set; }

        public DataContextFilter()
        {
            PropertyNames = new HashSet<string>();
        }
    }
}
