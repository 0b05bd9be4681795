/*
 * Two extension helpers: one returns an object's runtime type, and the other reads an XML
 * element's id attribute, returning null when the attribute is absent.
 */
using System;
using System.Xml.Linq;

namespace PhoneGapSharpCore.Extend
{
    public static class ObjectExtend
    {
        /// <summary>
        /// 実際の型
        /// </summary>
        public static Type GetActualType(this object value)
        {
            // A null value throws NullReferenceException, since GetType is called on it.
            return value.GetType();
        }

        /// <summary>
        /// 要素のid属性(ない場合はnull)
        /// </summary>
        public static string GetId(this XElement element)
        {
            var attribute = element.Attribute(XName.Get(ConstStrings.Id));
            return attribute == null ? null : attribute.Value;
        }
    }
}
