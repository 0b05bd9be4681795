using QuestNotesCommon.Message;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// 不具合報告に添える、最後に送受信したメッセージの記録です。
    /// </summary>
    public static class ReportLog
    {
        /// <summary>
        /// 最後に送信したメッセージを取得または設定します。
        /// </summary>
        public static MessageBase SendingMessage { get; set; }

        /// <summary>
        /// 最後に受信したメッセージを取得または設定します。
        /// </summary>
        public static CallbackMessageBase RecevedMessage { get; set; }
    }
}
