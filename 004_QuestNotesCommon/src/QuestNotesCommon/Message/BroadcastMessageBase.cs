/*
 * Callback message with a broadcast scope and a target string, the base that NotifyMessage
 * extends.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;

	public class BroadcastMessageBase : CallbackMessageBase
	{
		[DataMember]
		public BroadcastType BroadcastType { get; set; }

		[DataMember]
		public string Target { get; set; }
	}
}
