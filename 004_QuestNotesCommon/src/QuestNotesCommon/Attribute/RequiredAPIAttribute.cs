/*
 * Marks a member with an API text, empty by default, that is readable through the shared
 * LocalizableAttribute text lookup.
 */
using System;

namespace QuestNotesCommon.Attribute
{
	public class RequiredAPIAttribute : LocalizableAttribute
	{
		public RequiredAPIAttribute()
		{
			this.Text = "";
		}

		public RequiredAPIAttribute(string text)
		{
			this.Text = text;
		}

		public static string GetText<T>(T value, string typeIdOrProperty = null)
		{
			return LocalizableAttribute.GetText<RequiredAPIAttribute, T>(value, typeIdOrProperty);
		}
	}
}
