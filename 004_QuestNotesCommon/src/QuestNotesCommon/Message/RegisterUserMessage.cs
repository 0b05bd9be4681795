/*
 * Data-only user registration holding id, password, email and newsletter choice. UserId must be
 * half-width alphanumeric and pass ValueLength(50). The email may be empty.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ユーザ情報登録通知
    /// </summary>
    public class RegisterUserMessage : MessageBase
    {
        [DataMember]
        [HalfWidthAlphanumeric]
        [ValueLength(50)]
        public string UserId { get; set; }

        [DataMember]
        [ValueLength(50, 4)]
        public string Password { get; set; }

        [DataMember]
        [EmailAddress(CanEmpty = true)]
        public string EmailAddress { get; set; }

        [DataMember]
        public bool IsReceiveNewsLetter { get; set; }
    }
}
