/*
 * Produces a dice-roll result as a numeric variable value. The dice count, which may itself come
 * from a variable, is resolved against the running event and handed to DiceUtility.Roll with six
 * sides, and the script form \randomDice[count] is read back through the string constructor.
 */
using System.Collections.Generic;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Xml.Serialization;
using Bridge;

namespace QuestNotesCommon.Variable
{
	[Attribute.Header("乱数ダイス")]
	[Description("ダイスを振った合計値を変数に代入します。")]

	public class RandomDiceVariableSetter : VariableSetterBase
	{
		public RandomDiceVariableSetter()
		{
			DiceCount = 1;
		}

		/// <summary>
		/// Script-parsing constructor: only argument is used, becoming the dice count, and type and
		/// index are ignored.
		/// </summary>
		public RandomDiceVariableSetter(string type = null, string argument = null, string index = null)
		{
			DiceCount = new VariableProperty<int>(argument);
		}

		#region プロパティ
		public override VariableValueType ValueType
		{
			get { return VariableValueType.Number; }
		}

		public override string ToScript()
		{
			return CreateString(null, DiceCount, null);
		}

		public override IEnumerable<string> GetExpression()
		{
			yield return "\\" + VariableName + "[{0}]";
			yield return "ダイス数";
		}

		[Header("ダイス数")]
		[Description("ダイスの数を設定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
		public VariableProperty<int> DiceCount { get; set; }
		#endregion

		#region メソッド
		#region VariableSetterBase
		public override string GetValue(EventInvoker eventInvoker)
		{
			var count = DiceCount.GetActualValue(eventInvoker);
			// The 6 matches the d6 shown by ToString; the count is resolved at each call, so a
			// variable-backed count follows that variable's current value.
			return DiceUtility.Roll(6, count, DiceModifierType.None).ToString();
		}

		public override string ToString()
		{
			return string.Format("[{1}] {0}d6", DiceCount, Name);
		}

		public override string VariableName
		{
			get { return "randomDice"; }
		}
		#endregion
		#endregion
	}
}
