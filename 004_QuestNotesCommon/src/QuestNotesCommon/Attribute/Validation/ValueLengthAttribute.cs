/*
 * Checks text length against Min and Max, counting null as length 0.
 */
using System;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// 文字数の範囲を指定する属性
	/// </summary>
	public class ValueLengthAttribute : ValidationAttribute
	{
		/// <summary>
		/// 最大文字数
		/// </summary>
		public int Max { get; private set; }

		/// <summary>
		/// 最小文字数
		/// </summary>
		public int Min { get; private set; }

		public ValueLengthAttribute(int max)
		{
			this.Max = max;
		}

		public ValueLengthAttribute(int max, int min)
		{
			this.Max = max;
			this.Min = min;
		}

		public override bool IsValid(object value, object source)
		{
			// The single-argument constructor leaves Min at 0, so ValueLength(10) accepts 0 to 10
			// characters. Null passes unless Min is above 0.
			int length = value == null ? 0 : value.ToString().Length;
			return this.Min <= length && length <= this.Max;
		}

		protected override string GetDefaultMessage(string propertyName)
		{
			// The lower bound appears in the message only when it is above 0.
			if (this.Min > 0)
			{
				return string.Format("{0}は{1}文字以上{2}文字以下で入力してください。", propertyName, this.Min, this.Max);
			}
			return string.Format("{0}は{1}文字以下で入力してください。", propertyName, this.Max);
		}
	}
}
