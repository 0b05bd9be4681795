/*
 * Reads and writes a public property by name at run time. It returns null, or writes nothing, when
 * the lookup or the accessor fails.
 */
using System;
using System.Reflection;
using PhoneGapSharpCore.Extend;

namespace QuestNotesCommon.Utility
{
    public class ReflectionUtility
    {
        public static void SetPropertyValue(Object targetObject, String propertyName, Object value)
        {
            PropertyInfo property = targetObject.GetType().GetProperty(propertyName);
            try
            {
                // An unknown name leaves property null. The exception that follows is swallowed
                // here like any setter error, so nothing is written.
                property.SetValue(targetObject, value);
            }
            catch
            {
            }
        }

        public static Object GetPropertyValue(Object targetObject, String propertyName)
        {
            PropertyInfo property = targetObject.GetType().GetProperty(propertyName);
            if (property == null)
                return null;
            try
            {
                return property.GetValue(targetObject);
            }
            catch
            {
                return null;
            }
        }
    }
}
