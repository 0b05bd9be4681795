/*
 * Craft request made of a recipe id and the ids of the material items.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;

	public class CraftMessage : MessageBase
	{
		[DataMember]
		public string RecipeId { get; set; }

		[DataMember]
		public string[] MaterialItemIds { get; set; }
	}
}
