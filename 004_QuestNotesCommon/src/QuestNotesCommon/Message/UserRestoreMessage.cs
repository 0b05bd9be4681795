using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 復旧通知です。
    /// </summary>
    public class UserRestoreMessage : MessageBase
    {
        /// <summary>
        /// 復旧方法
        /// </summary>
        [DataMember]
        public UserRestoreType UserRestoreType { get; set; }

        /// <summary>
        /// 新規作成のときに入力が必要です
        /// </summary>
        [DataMember]
        [EmailAddress]
        public string MailAddress { get; set; }
    }
}
