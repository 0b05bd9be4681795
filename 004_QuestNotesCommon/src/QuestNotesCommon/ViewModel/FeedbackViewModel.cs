/*
 * View model for a bug or feature report. The view binds Title and Content. Send checks that both
 * have text, packs them into a Feedback-type Report and hands it to ErrorReportViewModel for
 * sending. It then writes a thank-you line to the main view's log.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel
{
    /// <summary>
    /// 不具合・要望を報告するビューモデルです。
    /// </summary>
    public class FeedbackViewModel : StructuralObjectBase
    {
        private string TitleField;
        private string ContentField;

        /// <summary>
        /// 報告のタイトルを取得または設定します。
        /// </summary>
        [Bindable]
        public string Title
        {
            get
            {
                return this.TitleField;
            }
            set
            {
                // A change notification is raised only when the value really changes, so
                // re-setting the same text triggers no update.
                if (this.TitleField != value)
                {
                    this.TitleField = value;
                    this.RaisePropertyChanged(Capitalize.With("Title"));
                }
            }
        }

        /// <summary>
        /// 報告の内容を取得または設定します。
        /// </summary>
        [Bindable]
        public string Content
        {
            get
            {
                return this.ContentField;
            }
            set
            {
                if (this.ContentField != value)
                {
                    this.ContentField = value;
                    this.RaisePropertyChanged(Capitalize.With("Content"));
                }
            }
        }

        /// <summary>
        /// 報告を送信します。
        /// </summary>
        /// <returns>送信した場合はtrue、タイトルか内容が空の場合はfalse</returns>
        public bool Send()
        {
            // Whitespace-only text counts as empty. The caution dialog is started without being
            // awaited, so false is returned at once.
            if (string.IsNullOrWhiteSpace(this.Title) || string.IsNullOrWhiteSpace(this.Content))
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("タイトルと内容を入力してください。", NotifyWindowButton.OK, NotifyWindowType.Caution);
                return false;
            }

            var report = Report.Create();
            report.ReportType = ReportType.Feedback;
            // Title and content become one message split by a newline. For example, "Crash" and
            // "On login" become "Crash\nOn login".
            report.Message = this.Title + "\n" + this.Content;
            // The log line below is written right after this call, without waiting for any result
            // of the send.
            new ErrorReportViewModel().Send(report);
            UserDataManager.MainView.LogView.AddMessage("報告を送信しました。ご協力ありがとうございます。");
            return true;
        }
    }
}
