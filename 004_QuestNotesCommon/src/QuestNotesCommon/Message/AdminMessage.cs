/*
 * Carries an admin command type and a target id whose ValueLength validation is 50.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Attribute.Validation;

	public class AdminMessage : MessageBase
	{
		[DataMember]
		public AdminMessageType AdminMessageType { get; set; }

		[DataMember, ValueLength(50)]
		public string TargetId { get; set; }
	}
}
