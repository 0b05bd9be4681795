/*
 * Reuses the action-based narrowing of its base class but reads the action being reacted to from
 * the context. It is offered only in reaction timings, including AI reactions.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Target
{
	[Header("対象アクション")]
	[Description("対象アクションから対象を絞ります。")]
	public class TargetActionTarget : ActionTarget
	{

        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Reaction | EditableTimingType.AIReaction | EditableTimingType.CanNest;
            }
        }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            if (context.TargetActionData != null)
            {
                this.SetTargetFromAction(targetResult, context.TargetActionData);
            }

        }



		public override string ToString()
		{
			// Unlike the base class, Invoker mode gets no special text here; every mode prints its
			// label after the fixed prefix.
			return "アクションの" + LabelAttribute.GetText(this.TargetType, null);
		}
	}
}
