/*
 * Friend list operation: a DataOperations value applied to a target id validated at length 50.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Attribute.Validation;

	public class FriendMessage : MessageBase
	{
		[DataMember, ValueLength(50)]
		public string TargetId { get; set; }

		[DataMember]
		public DataOperations Operation { get; set; }
	}
}
