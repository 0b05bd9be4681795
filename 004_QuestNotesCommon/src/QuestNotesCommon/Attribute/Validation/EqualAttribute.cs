/*
 * Passes only when the property value equals the fixed Value under object.Equals, so the types
 * must match too. For example, a boxed int 1 does not equal a long 1.
 */
using System;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// 指定した値と等しいことを指定する属性
	/// </summary>
	public class EqualAttribute : ValidationAttribute
	{
		/// <summary>
		/// 比較する値
		/// </summary>
		public object Value { get; private set; }

		public EqualAttribute(object value)
		{
			this.Value = value;
		}

		public override bool IsValid(object value, object source)
		{
			return object.Equals(value, this.Value);
		}

		protected override string GetDefaultMessage(string propertyName)
		{
			return string.Format("{0}が{1}ではありません。", propertyName, this.Value);
		}
	}
}
