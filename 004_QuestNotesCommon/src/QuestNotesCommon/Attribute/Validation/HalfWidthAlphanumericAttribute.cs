/*
 * Accepts null, or text made only of ASCII letters and digits. An empty string also passes,
 * because the pattern allows zero characters.
 */
using System;
using System.Text.RegularExpressions;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// 半角英数のみを許す属性
	/// </summary>
	public class HalfWidthAlphanumericAttribute : ValidationAttribute
	{
		public override bool IsValid(object value, object source)
		{
			return value == null || Regex.IsMatch(value.ToString(), "^[0-9A-Za-z]*$");
		}

		protected override string GetDefaultMessage(string propertyName)
		{
			return string.Format("{0}は半角英数で入力してください。", propertyName);
		}
	}
}
