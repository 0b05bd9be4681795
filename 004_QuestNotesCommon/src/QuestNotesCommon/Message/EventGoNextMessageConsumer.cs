/*
 * Converts an EventGoNextMessage into an EventProgress and passes it to EventManager.CallNext.
 */
namespace QuestNotesCommon.Message
{
	using QuestNotesCommon.Dependency;
	using QuestNotesCommon.Manager;
	using QuestNotesCommon.Model.Event;

	[ConsumerType(typeof(EventGoNextMessage))]
	public class EventGoNextMessageConsumer : MessageConsumerBase<EventGoNextMessage>
	{
		public override void Invoke()
		{
			EventProgress eventLog = this.CreateEventProgress();
			UserDataManager.EventManager.CallNext(eventLog);
		}

		/// <summary>
		/// Only command id, value, sender id and context id are copied; InvokerType does not reach
		/// the progress.
		/// </summary>
		private EventProgress CreateEventProgress()
		{
			return new EventProgress()
			{
				CommandId = this.Message.CommandId,
				Value = this.Message.Value,
				FromCharacterId = this.Message.FromCharacterId,
				ContextId = this.Message.ContextId,
			};
		}
	}
}
