/*
 * Holds one CSS declaration as a key and value and renders it as key:value; text.
 */
using System;

namespace PhoneGapSharpCore.Document
{
    public class CssProperty
    {
        public String Key { get; set; }
        public String Value { get; set; }

        public override string ToString()
        {
            return String.Format("{0}:{1};", Key, Value);
        }
        
    }
}
