using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// デバイスのみでのアカウント登録メッセージ
    /// </summary>
    public class SimpleRegisterUserMessage : MessageBase
    {
        /// <summary>
        /// ユーザID
        /// </summary>
        [HalfWidthAlphanumeric]
        [ValueLength(50)]
        [DataMember]
        public string SimpleUserId { get; set; }
    }
}
