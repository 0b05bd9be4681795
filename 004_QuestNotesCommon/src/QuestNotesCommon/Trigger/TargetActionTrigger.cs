/*
 * Runs the ActionTrigger checks on context.TargetActionData instead of context.ActionData,
 * returning false when there is none, and prefixes its text with 'アクションの' or 'アクションが' according to
 * HasSubjectSencent.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Trigger
{
	[Description("対象のアクションによって判定します。")]
	[Header("対象アクション")]
	public class TargetActionTrigger : ActionTrigger
	{
		public override EditableTimingType EditableTimingType
		{
			get
			{
				return EditableTimingType.Reaction | EditableTimingType.AIReaction | EditableTimingType.NotNest;
			}
		}
		protected override bool IsTriggeredActual(TriggerContext context)
		{
			return context.TargetActionData != null && IsTriggerActual(context.TargetActionData, context);
		}
		public override string ToString()
		{
			string base_value = base.ToString();
			if (HasSubjectSencent(base_value)) {
				return "アクションの" + base_value;
			} else {
				return "アクションが" + base_value;
			}
		}
	}
}
