/*
 * Carries a report on a character: the target's id, a UserReportReason and free text, sent as a
 * callback message.
 */
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 通報する情報です。
    /// </summary>
    public class ReportMessage : CallbackMessageBase
    {
        [DataMember]
        public string TargetCharacterId { get; set; }

        [DataMember]
        public UserReportReason UserReportReason { get; set; }

        [DataMember]
        public string Text { get; set; }
    }
}
