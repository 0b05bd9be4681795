/*
 * Compares the value a variable holds for the invoker with a configured value using the chosen
 * comparison operator. It describes the test as text naming the variable, the value and the
 * operator label. Unlike StatusTrigger, it does not add the revision to the value.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Trigger
{
    [Header("変数")]
	[Description("変数を利用して判定します。")]
	public class VariableTrigger : TriggerBase
	{
		[Description("判定方法を選択します。")]
		[Header("論理式")]
		public ComparisonOperator Type
		{
			get;
			set;
		}

		[CommandControlMember(CommandControlMemberType.None)]
		[Description("判定する値を設定します。")]
		[Header("値")]
		public VariableProperty<string> Value
		{
			get;
			set;
		}

		[Description("利用する変数を指定します。")]
		[CommandControlMember(CommandControlMemberType.Variable)]
		[Header("変数ID")]
		[Required]
		public ReadVariableId VariableId
		{
			get;
			set;
		}

		public VariableTrigger()
		{
			this.VariableId = "";
			this.Value = "";
			this.Type = ComparisonOperator.Equal;

		}

        
        
		protected override bool IsTriggeredActual(TriggerContext context)
		{
			// Both the variable and the configured value are resolved with the invoker passed in,
			// and the operator decides whether they match.
			return this.Type.IsMatch(this.VariableId.GetVariableValue(context.Invoker), this.Value.GetActualValue(context.Invoker));

		}

		public override EditableTimingType EditableTimingType
		{
			get
			{
				// Editable in every timing but marked as not nestable, like TargetTrigger.
				return EditableTimingType.All | EditableTimingType.NotNest;
			}
		}
		public override string ToString()
		{
			string conjunction = LabelAttribute.GetText(Type, "conjunction");

			// The text places the variable inside brackets, then the configured value, then the
			// operator's conjunction, which is negated for counter triggers.
			return string.Format("変数[{0}]が{1}{2}場合", VariableId,this.Value, this.GetConnectString(conjunction));
		}
	}
}
