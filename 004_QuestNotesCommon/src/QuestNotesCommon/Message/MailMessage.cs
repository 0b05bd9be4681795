/*
 * Mail operation of some MailMessageType over a list of ids, which the constructor starts as an
 * empty list.
 */
namespace QuestNotesCommon.Message
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	public class MailMessage : MessageBase
	{
		[DataMember]
		public MailMessageType MailMessageType { get; set; }

		[DataMember]
		public List<string> Ids { get; set; }

		public MailMessage()
		{
			this.Ids = new List<string>();
		}
	}
}
