/*
 * Localizable description attribute that can be stacked on any target and optionally tagged with a
 * type. GetText looks the text up through the shared LocalizableAttribute lookup for this
 * attribute type.
 */
using System;

namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// 説明文を表す属性
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public class DescriptionAttribute : LocalizableAttribute
	{
		public DescriptionAttribute(string text)
		{
			this.Text = text;
		}

		public DescriptionAttribute(string text, string type)
		{
			this.Text = text;
			this.Type = type;
		}

		public static string GetText<T>(T value, string typeIdOrProperty = null)
		{
			return LocalizableAttribute.GetText<DescriptionAttribute, T>(value, typeIdOrProperty);
		}
	}
}
