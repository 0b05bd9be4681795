/*
 * Compares the value with another public property of the same object, which is read by reflection.
 */
using System;
using System.Reflection;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// 別のプロパティと同じ値であることを指定する属性
	/// </summary>
	public class SameValueAttribute : ValidationAttribute
	{
		/// <summary>
		/// 比較するプロパティ名
		/// </summary>
		public string OtherPropertyName { get; private set; }

		public SameValueAttribute(string otherPropertyName)
		{
			this.OtherPropertyName = otherPropertyName;
		}

		public override bool IsValid(object value, object source)
		{
			// source must be non-null. If the named property is missing or misspelled, validation
			// fails every time instead of throwing.
			PropertyInfo property = source.GetType().GetProperty(this.OtherPropertyName);
			if (property == null)
			{
				return false;
			}
			return object.Equals(value, property.GetValue(source, null));
		}

		protected override string GetDefaultMessage(string propertyName)
		{
			return string.Format("{0}が{1}と一致しません。", propertyName, this.OtherPropertyName);
		}
	}
}
