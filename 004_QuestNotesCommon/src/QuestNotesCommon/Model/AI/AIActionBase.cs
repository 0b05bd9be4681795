/*
 * Abstract base for AI actions: builds an ActionData holding only the acting character's id, with
 * a Prepare step that finishes at once.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.AI
{
	/// <summary>
	/// The XmlInclude list lets XML serialization write and read the three subclasses through this
	/// base type.
	/// </summary>
	[Bridge.Reflectable(Inherits = true)]
	[System.Xml.Serialization.XmlInclude(typeof(ItemAIAction))]
	[System.Xml.Serialization.XmlInclude(typeof(DefaultAIAction))]
	[System.Xml.Serialization.XmlInclude(typeof(SkillAIAction))]
	public abstract class AIActionBase : IAIAction<ActionData>
	{
		public virtual ActionData CreateActionData(string characterId)
		{
			return new ActionData()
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
