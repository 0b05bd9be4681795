/*
 * AI reaction for a built-in reaction kind: the ReactionData gets the factory's default effect and
 * its ReactionType from Type, and ToString shows Type's label.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility.DefaultFactory;

namespace QuestNotesCommon.Model.AI
{
	public class DefaultAIReaction : AIReactionBase
	{
		public ReactionType Type { get; set; }

		public override ReactionData CreateActionData(string characterId)
		{
			var ret = base.CreateActionData(characterId);
			ret.EffectableData = DefaultActionFactory.GetDefaultReaction(Type);
			ret.ReactionType = Type;
			return ret;
		}

		public override string ToString()
		{
			return LabelAttribute.GetText(this.Type);
		}
	}
}
