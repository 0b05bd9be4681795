/*
 * Serializable user message with a UserMessageType and two string fields, Value and Password.
 */
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
	public class UserMessage : MessageBase
	{
		[DataMember]
		public UserMessageType Type
		{
			get;
			set;
		}

		[DataMember]
		public string Value
		{
			get;
			set;
		}

		[DataMember]
		public string Password
		{
			get;
			set;
		}
	}
}
