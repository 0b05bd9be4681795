/*
 * Carries a block request: its BlockMessageType, a target validated at length 50 and the
 * BlockType.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Attribute.Validation;

	public class BlockMessage : MessageBase
	{
		[DataMember]
		public BlockMessageType BlockMessageType { get; set; }

		[DataMember, ValueLength(50)]
		public string Target { get; set; }

		[DataMember]
		public BlockType BlockType { get; set; }
	}
}
