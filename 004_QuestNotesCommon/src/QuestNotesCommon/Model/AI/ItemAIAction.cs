/*
 * AI action that uses an item: the ActionData carries ItemId and the Item type, and Prepare loads
 * that id through the skill container.
 */
using QuestNotesCommon.Model.Action;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;

namespace QuestNotesCommon.Model.AI
{
	public class ItemAIAction : AIActionBase
	{
		public string ItemId { get; set; }

		public override ActionData CreateActionData(string characterId)
		{
			var ret = base.CreateActionData(characterId);
			ret.EffectableDataId = ItemId;
			ret.ActionType = ActionType.Item;
			return ret;
		}

		public override Task Prepare()
		{
			return DataContainerManager.SkillContainer.GetOrLoadAsync(ItemId);
		}
	}
}
