/*
 * Checks that a property's text contains none of a comma-separated list of forbidden substrings,
 * and gives a default failure message naming the property.
 */
using System;
using System.Linq;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// 使用できない文字を指定する属性
	/// </summary>
	public class InvalidCharactersAttribute : ValidationAttribute
	{
		/// <summary>
		/// 使用できない文字（カンマ区切り）
		/// </summary>
		public string Characters { get; private set; }

		public InvalidCharactersAttribute(string characters)
		{
			this.Characters = characters;
		}

		public override bool IsValid(object value, object source)
		{
			// A null value passes, so this check never reports a missing value.
			if (value == null)
			{
				return true;
			}
			string text = value.ToString();
			// For example, Characters "<,>," splits into "<", ">" and ""; the empty piece is
			// skipped, so "a<b" fails and "ab" passes.
			return !this.Characters.Split(',').Any(p => p.Length > 0 && text.Contains(p));
		}

		protected override string GetDefaultMessage(string propertyName)
		{
			return string.Format("{0}に無効な文字が含まれています。", propertyName);
		}
	}
}
