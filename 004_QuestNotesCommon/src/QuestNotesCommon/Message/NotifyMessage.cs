/*
 * Broadcast notice of a NotifyType, where IsCancel turns the state off and Value carries extra
 * data such as a navigation request.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Attribute.Validation;

	public class NotifyMessage : BroadcastMessageBase
	{
		[DataMember]
		public NotifyType NotifyType { get; set; }

		[DataMember]
		public bool IsCancel { get; set; }

		[DataMember]
		public string Value { get; set; }
	}
}
