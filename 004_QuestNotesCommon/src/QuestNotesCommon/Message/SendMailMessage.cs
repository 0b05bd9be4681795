/*
 * Callback message carrying a single Mail, which the constructor sets to a new Mail.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Model.Entity;

	public class SendMailMessage : CallbackMessageBase
	{
		[DataMember]
		public Mail Mail { get; set; }

		public SendMailMessage()
		{
			this.Mail = new Mail();
		}
	}
}
