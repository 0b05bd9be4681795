/*
 * Small numeric helpers: a sign wrapper, a nullable parse for int, double and float, and
 * formatting of an int with an optional plus sign.
 */
using System;

namespace QuestNotesCommon.Utility
{
    public static class MathUtility
    {
        public static int Sign(int value)
        {
            return Math.Sign(value);
        }

        /// <summary>
        /// パースしてダメなら空を返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="valueString"></param>
        /// <returns></returns>
        public static T? ParseOrDefault<T>(this string valueString) where T : struct
        {
            // T is checked at run time. The parsed value is boxed through object so it can be cast
            // to T?. A failed parse returns null, TryParse uses the current culture, and any other
            // T throws InvalidOperationException.
            if (typeof(T) == typeof(int))
            {
                int value = 0;
                if (int.TryParse(valueString, out value))
                    return (T?)(object)value;
                return default(T?);
            }
            if (typeof(T) == typeof(double))
            {
                double value = 0;
                if (double.TryParse(valueString, out value))
                    return (T?)(object)value;
                return default(T?);
            }
            if (typeof(T) == typeof(float))
            {
                float value = 0;
                if (float.TryParse(valueString, out value))
                    return (T?)(object)value;
                return default(T?);
            }
            throw new InvalidOperationException("not supported type");
        }

        public static string GetSignedValueString(this int value, bool isShowZero = true, bool hasPlusSign = true, Func<bool> hasPlusFunc = null)
        {
            // Examples: 5 gives "+5", and 5 with hasPlusSign false gives "5". 0 gives "0" unless
            // isShowZero is false, and -3 gives "-3". hasPlusFunc overrides hasPlusSign and is
            // called only for positive values.
            if (value == 0 && !isShowZero)
                return "";
            if (value > 0)
            {
                bool hasPlus = hasPlusSign;
                if (hasPlusFunc != null)
                    hasPlus = hasPlusFunc();
                if (hasPlus)
                    return "+" + value.ToString();
                return value.ToString();
            }
            return value.ToString();
        }
    }
}
