/*
 * Abstract base for AI reactions, matching the action base: it creates a ReactionData holding only
 * the character id, and its default Prepare finishes at once.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.AI
{
	[Bridge.Reflectable(Inherits = true)]
	[XmlInclude(typeof(SkillAIReaction))]
	[XmlInclude(typeof(DefaultAIReaction))]
	public abstract class AIReactionBase : IAIAction<ReactionData>
	{
		public virtual ReactionData CreateActionData(string characterId)
		{
			return new ReactionData()
			{
				CharacterId = characterId
			};
		}

		public virtual Task Prepare()
		{
			return TaskUtility.True;
		}
	}
}
