/*
 * Attaches label texts, optionally paired with a type string, to fields. It serves them both
 * through the shared LocalizableAttribute text lookup and as a display name.
 */
using PhoneGapSharpCore.Enum;
using System;

namespace QuestNotesCommon.Attribute
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class LabelAttribute : LocalizableAttribute, IDisplayAttribute
	{
		public LabelAttribute(string label)
		{
			this.Text = label;
		}

		public LabelAttribute(string label, string type)
		{
			this.Text = label;
			this.Type = type;
		}

		public static string GetText<T>(T value, string typeIdOrProperty = null)
		{
			return LocalizableAttribute.GetText<LabelAttribute, T>(value, typeIdOrProperty);
		}

		string IDisplayAttribute.GetName()
		{
			// A label bound to a type yields an empty display name, so only untyped labels supply
			// one.
			if (!string.IsNullOrEmpty(this.Type))
			{
				return "";
			}
			return this.Text;
		}
	}
}
