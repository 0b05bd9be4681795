/*
 * Callback payload read by ClassMessageConsumer: the Class entity to enable for the sender, plus a
 * SkillId marked ValueLength(50) and a ClassMessageType.
 */
using System;
using QuestNotesCommon.Attribute.Validation;
using System.Runtime.Serialization;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    public class ClassMessage : CallbackMessageBase
    {
        [DataMember]
        public Class Class { get; set; }

        [ValueLength(50)]
        [DataMember]
        public string SkillId { get; set; }

        [DataMember]
        public ClassMessageType Type { get; set; }
    }
}
