/*
 * Data-only party notification holding a PartyMessageType and a Name limited by ValueLength(50).
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// パーティー通知
    /// </summary>
    public class PartyMessage : MessageBase
    {
        [DataMember]
        public PartyMessageType PartyMessageType { get; set; }

        [DataMember]
        [ValueLength(50)]
        public string Name { get; set; }
    }
}
