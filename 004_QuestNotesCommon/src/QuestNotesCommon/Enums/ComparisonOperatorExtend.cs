/*
 * Evaluates a comparison operator against two doubles, or against two strings that may hold
 * numbers, booleans or serialized lists. The string overload settles Equal and NotEqual by text
 * and hands ordering to the numeric overload.
 */
using QuestNotesCommon.Extend;
using Newtonsoft.Json;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Enums
{
	/// <summary>
	/// Keys matching the second argument of the Label attributes on ComparisonOperator.
	/// </summary>
	public class ComparisonTextType
	{
		public const string Text = "text";
		public const string Conjunction = "conjunction";
	}

	public static class ComparisonOperatorExtend
	{
		public static bool IsMatch(this ComparisonOperator comparisonOperator, double value, double targetValue)
		{
			// NotEqual is decided here only when the values differ. Equal values fall past the
			// chain below, which has no NotEqual branch, and give false.
			if (comparisonOperator == ComparisonOperator.NotEqual && value != targetValue)
			{
				return true;
			}

			if (comparisonOperator == ComparisonOperator.Equal)
			{
				if (value == targetValue)
				{
					return true;
				}
			}

			else if (comparisonOperator == ComparisonOperator.Less)
			{
				if (value < targetValue)
				{
					return true;
				}
			}
			else if (comparisonOperator == ComparisonOperator.LessOrEqual)
			{
				if (value <= targetValue)
				{
					return true;
				}
			}
			else if (comparisonOperator == ComparisonOperator.Greater)
			{
				if (value > targetValue)
				{
					return true;
				}
			}
			else if (comparisonOperator == ComparisonOperator.GreaterOrEqual)
			{
				if (value >= targetValue)
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsMatch(this ComparisonOperator comparisonOperator, string variable, string value)
		{
			var result = true;
			double effectDataValueD;

			if (!double.TryParse(value, out effectDataValueD))
			{
				result = false;
			}

			var vl = SerializeUtility.DeserializeList<string>(variable);

			if (result)
			{
				// With a numeric right side, an empty variable or an empty serialized list counts
				// as 0. For example, GreaterOrEqual of "" against "10" compares 0 >= 10 and gives
				// false.
				if (string.IsNullOrEmpty(variable) || (vl != null && vl.Count == 0))
				{
					variable = "0";
				}
			}
			else
			{
				if ((vl != null && vl.Count == 0) || variable == "0")
				{
					variable = "";
				}
			}

			if (comparisonOperator == ComparisonOperator.Equal || comparisonOperator == ComparisonOperator.NotEqual)
			{
				if (variable == value)
				{
					return comparisonOperator == ComparisonOperator.Equal;
				}

				// True matches 1, False matches 0, and an empty variable matches False, so an
				// empty list compared Equal to "False" is true.
				if ((variable == "True" && value == "1") || (variable == "1" && value == "True") || (variable == "False" && value == "0") || (variable == "" && value == "False"))
				{
					return comparisonOperator == ComparisonOperator.Equal;
				}

				return comparisonOperator != ComparisonOperator.Equal;
			}

			double variableValueD;

			if (!double.TryParse(variable, out variableValueD))
			{
				result = false;
			}

			// Ordering needs both sides to parse as doubles; otherwise the result is false.
			return result && comparisonOperator.IsMatch(variableValueD, effectDataValueD);
		}
	}
}
