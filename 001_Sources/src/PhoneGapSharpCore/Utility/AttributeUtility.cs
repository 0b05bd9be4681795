/*
 * Wraps Attribute.IsDefined to report whether a member carries an attribute of the given type.
 */
using System;
using System.Reflection;

namespace PhoneGapSharpCore.Utility
{
    public static class AttributeUtility
    {
        public static bool IsDefined(MemberInfo info, Type type)
        {
            return Attribute.IsDefined(info, type);
        }
    }
}
