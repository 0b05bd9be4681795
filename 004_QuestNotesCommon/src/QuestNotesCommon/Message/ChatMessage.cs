/*
 * Serializable broadcast chat payload holding text capped by ValueLength(200) and its
 * ChatMessageType. ToString renders it as Chat, then the type, a colon and the content.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
    public class ChatMessage : BroadcastMessageBase
    {
        [ValueLength(200)]
        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public ChatMessageType ChatMessageType { get; set; }

        public override string ToString()
        {
            return String.Format("Chat{1}:{0} ", this.Content, this.ChatMessageType.ToString());
        }
    }
}
