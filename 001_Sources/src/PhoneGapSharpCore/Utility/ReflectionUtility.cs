/*
 * Reads a value through a dotted property path by recursion. The first segment names a public
 * property of data, and the remaining path is applied to that property's value; for example,
 * "Owner.Name" reads data.Owner and then its Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PhoneGapSharpCore.Extend;

namespace PhoneGapSharpCore.Utility
{
    public static class ReflectionUtility
    {
        public static object GetPropertyValue(object data, string propertyPath)
        {
            var propName = propertyPath;
            var index = propName.IndexOf(".");
            if (index != -1)
            {
                propName = propName.Remove(index);
            }
            // First throws when no property with that name exists.
            var prop = data.GetType().GetProperties().Where(p => p.Name == propName).First();
            var result = prop.GetValue(data);
            if (index == -1)
            {
                return result;
            }
            var childrenPropertyPath = propertyPath.Remove(0, index + 1);
            return GetPropertyValue(result, childrenPropertyPath);
        }
    }
}
