/*
 * Declares the experience message and a consumer that passes its Value to the level-up check.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Message
{
    public class ExperienceMessage: ValueTargetMessageBase
    {
    }

    [ConsumerType(typeof(ExperienceMessage))]
    public class ExperienceMessageConsumer : MessageConsumerBase<ExperienceMessage>
    {
        public override void Invoke()
        {
            // The return value of this call is not read by the consumer.
            CharacterUtility.IsLevelUp(Message.Value);
        }
    }

}
