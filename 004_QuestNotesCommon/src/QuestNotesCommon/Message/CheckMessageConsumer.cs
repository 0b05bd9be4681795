/*
 * Does no processing of its own: each CheckMessage is pushed as is onto
 * EventManager.CheckMessageContainer, with no filtering by sender or type.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Message
{
    [ConsumerType(typeof(CheckMessage))]
    public class CheckMessageConsumer : MessageConsumerBase<CheckMessage>
    {
        public override void Invoke()
        {
            UserDataManager.EventManager.CheckMessageContainer.Push(this.Message);
        }
    }
}
