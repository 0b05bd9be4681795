/*
 * Fails for null and for any value whose ToString is empty. Whitespace-only text still passes.
 */
using System;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// 入力必須のプロパティを表す属性
	/// </summary>
	public class RequiredAttribute : ValidationAttribute
	{
		public override bool IsValid(object value, object source)
		{
			return value != null && !string.IsNullOrEmpty(value.ToString());
		}

		protected override string GetDefaultMessage(string propertyName)
		{
			return string.Format("{0}を入力してください。", propertyName);
		}
	}
}
