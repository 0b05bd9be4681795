/*
 * Board callback message: Type selects the action and Value, validated at length 500, carries its
 * argument.
 */
namespace QuestNotesCommon.Message
{
	using QuestNotesCommon.Attribute.Validation;
	using System.Runtime.Serialization;

	public class BoardMessage : CallbackMessageBase
	{
		[DataMember]
		public BoardMessageType Type { get; set; }

		[DataMember, ValueLength(500)]
		public string Value { get; set; }
	}
}
