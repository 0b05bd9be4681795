/*
 * Checks that a value parses as a number between Min and Max inclusive. Null passes.
 */
using System;
using System.Globalization;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// 数値の範囲を指定する属性
	/// </summary>
	public class ValueRangeAttribute : ValidationAttribute
	{
		/// <summary>
		/// 最大値
		/// </summary>
		public int Max { get; private set; }

		/// <summary>
		/// 最小値
		/// </summary>
		public int Min { get; private set; }

		public ValueRangeAttribute(int max)
		{
			this.Max = max;
		}

		public ValueRangeAttribute(int max, int min)
		{
			this.Max = max;
			this.Min = min;
		}

		public override bool IsValid(object value, object source)
		{
			if (value == null)
			{
				return true;
			}
			double number;
			// Using the invariant culture for both conversion and parsing makes 2.5 read the same
			// on every locale. Non-numeric text such as abc fails rather than throwing. With
			// ValueRange(100), Min stays 0, so -1 fails and 100 passes.
			if (!double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return false;
			}
			return this.Min <= number && number <= this.Max;
		}

		protected override string GetDefaultMessage(string propertyName)
		{
			return string.Format("{0}は{1}以上{2}以下で入力してください。", propertyName, this.Min, this.Max);
		}
	}
}
