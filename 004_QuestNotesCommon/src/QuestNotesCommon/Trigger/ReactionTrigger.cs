/*
 * Base for triggers that can only be edited in reaction timings, both for player reactions and AI
 * reactions.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Trigger
{
	public abstract class ReactionTriggerBase : TriggerBase
	{
		
		public override EditableTimingType EditableTimingType
		{
			get
			{
				return EditableTimingType.Reaction | EditableTimingType.AIReaction;
			}
		}
	}
}
