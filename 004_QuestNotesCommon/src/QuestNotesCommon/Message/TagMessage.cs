/*
 * Serializable tag message with a Text and a Target, each marked ValueLength(50), and a
 * TagMessageType.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
	public class TagMessage : MessageBase
	{
		[DataMember, ValueLength(50)]
		public string Text
		{
			get;
			set;
		}

		[DataMember, ValueLength(50)]
		public string Target
		{
			get;
			set;
		}

		[DataMember]
		public TagMessageType TagMessageType
		{
			get;
			set;
		}
	}
}
