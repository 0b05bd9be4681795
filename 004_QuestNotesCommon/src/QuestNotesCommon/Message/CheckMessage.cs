/*
 * Broadcast payload pairing a command id with its CheckResult, which CheckMessageConsumer pushes
 * into the event manager's container.
 */
using QuestNotesCommon.Command.Check;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
    public class CheckMessage :  BroadcastMessageBase
    {
        [DataMember]
        public string CommandId { get; set; }

        [DataMember]
        public CheckResult CheckResult { get; set; }
    }
}
