/*
 * Requests deletion of the character with the given id, validated at length 50.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Attribute.Validation;

	public class DeleteCharacterMessage : MessageBase
	{
		[DataMember, ValueLength(50)]
		public string CharacterId { get; set; }
	}
}
