/*
 * SetData casts with "as", so a payload of another type leaves Message null; it is sealed so
 * subclasses cannot change this.
 */
namespace QuestNotesCommon.Message
{
	public abstract class MessageConsumerBase<T> : MessageConsumerBase where T : MessageBase
	{
		public T Message { get; set; }

		public sealed override void SetData(object data)
		{
			this.Message = data as T;
		}
	}
}
