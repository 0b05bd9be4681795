/*
 * AI action for a built-in action kind: the ActionData gets the factory's default effect and its
 * ActionType from Type, and ToString shows Type's label.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility.DefaultFactory;

namespace QuestNotesCommon.Model.AI
{
	public class DefaultAIAction : AIActionBase
	{
		public ActionType Type { get; set; }

		public override ActionData CreateActionData(string characterId)
		{
			var ret = base.CreateActionData(characterId);
			ret.EffectableData = DefaultActionFactory.GetDefaultAction(this.Type);
			ret.ActionType = this.Type;
			return ret;
		}

		public override string ToString()
		{
			return LabelAttribute.GetText(this.Type);
		}
	}
}
