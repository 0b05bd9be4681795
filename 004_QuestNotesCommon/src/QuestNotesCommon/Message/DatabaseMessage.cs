/*
 * Callback message describing a data operation on a record of some DatabaseMessageType, with its
 * id, serialized payload and IsLocal flag.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;

	public class DatabaseMessage : CallbackMessageBase
	{
		[DataMember]
		public DataOperations DataOperation { get; set; }

		[DataMember]
		public DatabaseMessageType DatabaseMessageType { get; set; }

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string SerializedData { get; set; }

		[DataMember]
		public bool IsLocal { get; set; }
	}
}
