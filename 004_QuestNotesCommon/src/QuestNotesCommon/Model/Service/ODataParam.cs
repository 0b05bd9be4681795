/*
 * Converts values into OData literal text. ODataParam wraps a string so that ToString emits it
 * quoted, and ToLiteral picks the form by the value's runtime type.
 */
using System;
using System.Globalization;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// ODataのクエリに渡す文字列パラメーターです。
    /// ODataのリテラル('で囲み、'は''に置き換えた文字列)として書き出されます。
    /// </summary>
    public class ODataParam
    {
        /// <summary>
        /// パラメーターの値を取得します。
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="value">パラメーターの値</param>
        public ODataParam(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// ODataのリテラルとして書き出します。
        /// </summary>
        public override string ToString()
        {
            return ToLiteral(this.Value);
        }

        /// <summary>
        /// 値をODataのリテラルにします。
        /// </summary>
        /// <param name="value">値</param>
        internal static string ToLiteral(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is ODataParam)
            {
                return value.ToString();
            }
            if (value is string)
            {
                // Embedded quotes are doubled, so it's becomes 'it''s'.
                return "'" + ((string)value).Replace("'", "''") + "'";
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            // Enums are tested before IFormattable, which they also implement, so they come out as
            // their quoted name instead of a bare one.
            if (value is Enum)
            {
                return "'" + value.ToString() + "'";
            }
            if (value is IFormattable)
            {
                // Invariant culture keeps number text stable, so 1.5 stays 1.5 even under a
                // culture that uses a decimal comma.
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            }
            // Any other type is written as its ToString text in a quoted string literal.
            return ToLiteral(value.ToString());
        }
    }
}
