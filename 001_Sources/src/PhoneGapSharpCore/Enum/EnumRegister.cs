/*
 * Sends the page a map from each enum member's name to its display name. The display name comes
 * from TAttribute when the member has one.
 */
using System;
using System.Linq;
using System.Reflection;

namespace PhoneGapSharpCore.Enum
{
    /// <summary>
    /// 列挙値の表示名をWeb側に登録する
    /// </summary>
    public static class EnumRegister
    {
        public static void RegisterNames<TAttribute>(Type enumType)
            where TAttribute : Attribute, IDisplayAttribute
        {
            // The public static fields of an enum type are its members. A member without
            // TAttribute falls back to its own name, so a field Red with no attribute maps to
            // "Red".
            var names = enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .ToDictionary(p => p.Name, p =>
                {
                    var attribute = p.GetCustomAttribute<TAttribute>();
                    return attribute == null ? p.Name : attribute.GetName();
                });
            BindManager.Instance.ScriptInvoker.Invoke(ConstStrings.RegisterEnumNames, enumType.Name, names);
        }
    }
}
