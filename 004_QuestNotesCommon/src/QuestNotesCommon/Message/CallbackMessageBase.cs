/*
 * Base for messages carrying the board id and sending character id, both marked CallbackMember;
 * ToString prints the type name and sender id.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Attribute;

	public class CallbackMessageBase : MessageBase
	{
		[CallbackMember, DataMember]
		public string BoardId { get; set; }

		[CallbackMember, DataMember]
		public string FromCharacterId { get; set; }

		public override string ToString()
		{
			return string.Format("[{0}] {1}", this.GetType().Name, this.FromCharacterId);
		}
	}
}
