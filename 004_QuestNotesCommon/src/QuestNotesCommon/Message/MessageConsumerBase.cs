/*
 * Non-generic consumer base: SetData receives the payload that Invoke later acts on.
 */
namespace QuestNotesCommon.Message
{
	using QuestNotesCommon.Dependency;

	public abstract class MessageConsumerBase : IConsumer
	{
		public abstract void Invoke();

		public abstract void SetData(object data);
	}
}
