/*
 * A property whose stored text is either a literal or a variable reference, converted to T only
 * when it is read. ConvertFromString parses through double with the invariant culture and falls
 * back to default(T), and the implicit conversions write values out in the same culture so they
 * can be parsed back.
 */
using System;
using System.Globalization;
using QuestNotesCommon.Model.Editor;

namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// 値、または変数の参照を持つプロパティ
    /// </summary>
    /// <typeparam name="T">値の型</typeparam>
    public partial class VariableProperty<T> : VariablePropertyBase
    {
        /// <summary>
        /// VariableProperty のインスタンスを生成します。
        /// </summary>
        public VariableProperty()
        {
        }

        /// <summary>
        /// 値または変数の参照を指定して VariableProperty のインスタンスを生成します。
        /// </summary>
        /// <param name="value">値または変数の参照</param>
        public VariableProperty(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// 変数を解決した後の文字列を T に変換します。変換できない場合は既定値を返します。
        /// </summary>
        /// <param name="text">文字列</param>
        /// <returns>値</returns>
        static T ConvertFromString(string text)
        {
            if (typeof(T) == typeof(string))
            {
                // For string no parsing takes place, so a null text stays null.
                return (T)(object)text;
            }

            double result;
            // Float accepts a sign, a decimal point, an exponent and surrounding spaces, so "1e3"
            // reads as 1000; text such as "true" fails, giving default(T), which is null for
            // nullable types.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return default(T);
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(int))
            {
                // An int cast truncates toward zero: "3.9" gives 3 and "-2.5" gives -2.
                return (T)(object)(int)result;
            }
            // Other types are converted with Convert, which rounds instead: a long gets 4 from
            // "3.9", and a bool gets true from any non-zero number.
            return (T)Convert.ChangeType(result, type, CultureInfo.InvariantCulture);
        }

        public static implicit operator VariableProperty<T>(T value)
        {
            // Writing in the invariant culture means 1.5 is stored as "1.5", which the TryParse
            // above reads back the same way.
            return new VariableProperty<T>(value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public static implicit operator string(VariableProperty<T> value)
        {
            return value == null ? null : value.Value;
        }
    }
}
