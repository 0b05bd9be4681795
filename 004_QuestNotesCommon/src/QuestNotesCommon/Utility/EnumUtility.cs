/*
 * Converts strings and integers to enum values and lists an enum's values. The generic string
 * conversion tries names and numbers first, then falls back to matching IDisplayAttribute display
 * names on the enum's fields. When nothing matches, it returns the zero value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PhoneGapSharpCore.Enum;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// 列挙型を扱うユーティリティ
    /// </summary>
    public static class EnumUtility
    {
        /// <summary>
        /// 文字列を列挙値に変換します。
        /// 列挙値の名前（大文字小文字は区別しない）か数値の文字列、または表示名（<see cref="IDisplayAttribute"/>）を受け付けます。
        /// 変換できない場合は既定値(0の値)を返します。
        /// </summary>
        /// <typeparam name="T">列挙型</typeparam>
        /// <param name="value">変換する文字列</param>
        public static T ToEnum<T>(this string value)
        {
            var type = typeof(T);
            // T has no enum constraint. A non-enum T only fails once a non-empty value reaches
            // Enum.TryParse, which throws ArgumentException.
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }
            object result;
            // Ignores case and surrounding spaces and also accepts numeric text, including numbers
            // no member defines, so "99" yields 99 cast to T.
            if (Enum.TryParse(type, value.Trim(), true, out result))
            {
                return (T)result;
            }
            // The display-name match uses the untrimmed value and is case-sensitive. If several
            // fields share a display name, the first one in GetFields order wins.
            var field = type.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(p => p.GetCustomAttributes(false).OfType<IDisplayAttribute>().Any(a => a.GetName() == value));
            if (field != null)
            {
                return (T)field.GetValue(null);
            }
            return default(T);
        }

        /// <summary>
        /// 文字列を指定した列挙型の列挙値に変換します。
        /// 列挙値の名前（大文字小文字は区別しない）か数値の文字列を受け付け、変換できない場合は既定値(0の値)を返します。
        /// </summary>
        /// <param name="value">変換する文字列</param>
        /// <param name="enumType">列挙型</param>
        public static Enum ToEnum(this string value, Type enumType)
        {
            object result;
            if (!string.IsNullOrEmpty(value) && Enum.TryParse(enumType, value.Trim(), true, out result))
            {
                return (Enum)result;
            }
            // Returns numeric 0 even if no member has that value.
            return (Enum)Enum.ToObject(enumType, 0);
        }

        /// <summary>
        /// 数値を列挙値に変換します。
        /// </summary>
        /// <typeparam name="T">列挙型</typeparam>
        /// <param name="value">列挙値の数値</param>
        public static T ToEnum<T>(this int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// 列挙型の全ての値を値の順に取得します。
        /// </summary>
        /// <typeparam name="T">列挙型</typeparam>
        public static IEnumerable<T> GetValues<T>()
        {
            // Enum.GetValues orders values by unsigned magnitude, so negative values come last.
            // Distinct drops aliases that share a value.
            return Enum.GetValues(typeof(T)).OfType<T>().Distinct();
        }
    }
}
