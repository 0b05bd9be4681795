/*
 * Email format check for a property. Null or empty text passes only when CanEmpty is true.
 */
using System;
using System.Text.RegularExpressions;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// メールアドレスの形式を指定する属性
	/// </summary>
	public class EmailAddressAttribute : ValidationAttribute
	{
		/// <summary>
		/// 空の値を許すかどうか
		/// </summary>
		public bool CanEmpty { get; set; }

		public override bool IsValid(object value, object source)
		{
			string text = value == null ? "" : value.ToString();
			if (text.Length == 0)
			{
				return this.CanEmpty;
			}
			return Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}

		protected override string GetDefaultMessage(string propertyName)
		{
			return string.Format("{0}はメールアドレスの形式で入力してください。", propertyName);
		}
	}
}
