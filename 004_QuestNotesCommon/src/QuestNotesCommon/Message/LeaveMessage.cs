/*
 * Declares LeaveMessage, an attend message whose OwnerId and NotifierId are serialized and also
 * tagged as callback members.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Manager;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
    public class LeaveMessage : AttendMessageBase
    {
        [DataMember]
        [CallbackMember]
        public string OwnerId { get; set; }

        [CallbackMember]
        [DataMember]
        public string NotifierId { get; set; }
    }


}
