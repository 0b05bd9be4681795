/*
 * Holds the target character ID, reason and text that the view fills in. Send packs them into a
 * ReportMessage for the server and logs a confirmation line.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.ViewModel
{
    /// <summary>
    /// キャラクターを運営に通報するビューモデルです。
    /// </summary>
    public class ReportViewModel
    {
        /// <summary>
        /// 通報するキャラクターのIDを取得または設定します。
        /// </summary>
        public string CharacterId { get; set; }

        /// <summary>
        /// 通報の理由を取得または設定します。
        /// </summary>
        public UserReportReason ReportReason { get; set; }

        /// <summary>
        /// 通報の内容を取得または設定します。
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 通報を送信します。
        /// </summary>
        public void Send()
        {
            // Values go out as they are, with no check for null or empty. The log line is written
            // right after SendMessage, with no confirmation awaited.
            var message = new ReportMessage
            {
                TargetCharacterId = this.CharacterId,
                UserReportReason = this.ReportReason,
                Text = this.Text,
            };
            UserDataManager.QuestNotesClient.SendMessage(message);
            UserDataManager.MainView.LogView.AddMessage("通報を送信しました。");
        }
    }
}
