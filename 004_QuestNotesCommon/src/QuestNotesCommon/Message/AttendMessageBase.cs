/*
 * Callback message reporting attendance of a given AttendType, optionally with a target id.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Attribute.Validation;

	public class AttendMessageBase : CallbackMessageBase
	{
		[DataMember]
		public AttendType AttendType { get; set; }

		[DataMember, ValueLength(300)]
		public string TargetId { get; set; }

		public override string ToString()
		{
			// An empty or null TargetId drops the Target part, giving "[AttendMessageBase Type:X]"
			// rather than "[AttendMessageBase Type:X Target:abc]".
			if (string.IsNullOrEmpty(this.TargetId))
			{
				return string.Format("[{0} Type:{1}]", this.GetType().Name, this.AttendType.ToString());
			}
			else
			{
				return string.Format("[{0} Type:{1} Target:{2}]", this.GetType().Name, this.AttendType.ToString(), this.TargetId);
			}
		}
	}
}
