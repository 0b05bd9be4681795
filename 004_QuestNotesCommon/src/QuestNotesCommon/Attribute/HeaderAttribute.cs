/*
 * Attaches a single header text to a class or property and reads it back through the shared
 * LocalizableAttribute text lookup.
 */
using System;

namespace QuestNotesCommon.Attribute
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	public class HeaderAttribute : LocalizableAttribute
	{
		public HeaderAttribute(string text)
		{
			this.Text = text;
		}

		public static string GetText<T>(T value, string typeIdOrProperty = null)
		{
			return LocalizableAttribute.GetText<HeaderAttribute, T>(value, typeIdOrProperty);
		}
	}
}
