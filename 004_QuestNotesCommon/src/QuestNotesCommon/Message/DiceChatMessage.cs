/*
 * Broadcast payload for a dice roll: display text marked ValueLength(100) and the DiceRoll.
 * DiceChatMessageConsumer drops the message when DiceRoll is null.
 */
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Command.ScriptCommand;
using System.Runtime.Serialization;
namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ダイスでのチャットメッセージ専用
    /// </summary>
    public class DiceChatMessage : BroadcastMessageBase
    {
        [ValueLength(100)]
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public DiceRoll DiceRoll { get; set; }
    }
}
