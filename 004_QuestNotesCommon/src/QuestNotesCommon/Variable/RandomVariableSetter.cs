/*
 * Yields a random number as a variable value, using the shared UserDataManager.Random with an
 * upper bound resolved from Max at evaluation time; the script form \random[max] feeds its
 * bracketed part back into the string constructor as argument.
 */
using System.Collections.Generic;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Variable
{
	[Attribute.Header("乱数")]
	[Description("ランダムに獲得した数値を変数に代入します。")]
	public class RandomVariableSetter : VariableSetterBase
	{
		public RandomVariableSetter()
		{
			Max = 10;
		}

		public RandomVariableSetter(string type = null, string argument = null, string index = null)
		{
			// Only argument is used, as the bound; type and index are ignored.
			Max = new VariableProperty<int>(argument);
		}

		public override string ToScript()
		{
			return CreateString(null, Max, null);
		}

		public override VariableValueType ValueType
		{
			get { return VariableValueType.Number; }
		}

		public override IEnumerable<string> GetExpression()
		{
			yield return "\\" + VariableName + "[{0}]";
			yield return "最大値";
		}
		[Header("最大値")]
		[CommandControlMember(CommandControlMemberType.Number)]
		[Description("乱数で生成される最大の値を指定します。")]

		public VariableProperty<int> Max { get; set; }

		public override string ToString()
		{
			return string.Format("[{1}] 最大値：{0}", Max, Name);
		}

		public override string VariableName => "random";

		public override string GetValue(EventInvoker eventInvoker)
		{
			var random = UserDataManager.Random;
			var actualMax = Max.GetActualValue(eventInvoker);
			// Next receives the resolved bound, so a Max backed by a variable holding 6 passes 6
			// at this call; the default constructor starts the bound at 10.
			return random.Next(actualMax).ToString();
		}
	}
}
