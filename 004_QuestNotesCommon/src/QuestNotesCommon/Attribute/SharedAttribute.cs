/*
 * Marks a member as shared with an optional text, empty by default, that is read through the
 * shared LocalizableAttribute lookup.
 */
using System;

namespace QuestNotesCommon.Attribute
{
	public class SharedAttribute : LocalizableAttribute
	{
		public SharedAttribute()
		{
			this.Text = "";
		}

		public SharedAttribute(string text)
		{
			this.Text = text;
		}

		public static string GetText<T>(T value, string typeIdOrProperty = null)
		{
			return LocalizableAttribute.GetText<SharedAttribute, T>(value, typeIdOrProperty);
		}
	}
}
