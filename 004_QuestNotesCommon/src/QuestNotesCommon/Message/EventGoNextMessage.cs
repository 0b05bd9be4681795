/*
 * Event message telling an event to advance, naming its invoker type, command, context and a value
 * string.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;
	using QuestNotesCommon.Dependency;
	using QuestNotesCommon.Manager;
	using QuestNotesCommon.Model;
	using QuestNotesCommon.Model.Entity;
	using QuestNotesCommon.Model.Event;

	public class EventGoNextMessage : EventMessageBase
	{
		[DataMember]
		public EventInvokerType InvokerType { get; set; }

		[DataMember]
		public string CommandId { get; set; }

		[DataMember]
		public string ContextId { get; set; }

		[DataMember]
		public string Value { get; set; }

		/// <summary>
		/// ToString shows type name, command id and value, for example "[EventGoNextMessage] cmd1
		/// yes"; InvokerType and ContextId are left out.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[{0}] {1} {2}", this.GetType().Name, this.CommandId, this.Value);
		}
	}
}
