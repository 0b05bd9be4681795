/*
 * Shows a message command in one of four ways, chosen by its Type. Window opens the shared message
 * window, Push binds and refreshes the page message view, and System writes the content to the
 * log. Any other type opens a modal OK dialog whose kind comes from the thumbnail. The Window and
 * Push paths store the view in Viewer and don't set the task result here, while the other paths
 * complete it themselves.
 */
using System;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Interface;
using QuestNotesCommon.View;

namespace QuestNotesClientHtml.Command
{
    [ConsumerType(typeof(MessageCommand))]
    public class MessageCommandConsumer : MessageCommandConsumerBase
    {
        protected override void ShowViewer()
        {
            if (this.Command.Type == MessageType.Window)
            {
                //　ダイアログ表示//
                QuestNotesClientHtml.View.Main.Window.Message.MessageWindowView.Show(this);
                this.Viewer = QuestNotesClientHtml.View.Main.Window.Message.MessageWindowView.Instance;
            }
            else if (this.Command.Type == MessageType.Push)
            {
                //　状態通知//
                this.Viewer = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().PageMessageView;
                this.Viewer.MessageCommandConsumer = this;
                this.Viewer.Refresh();
            }
            else if (this.Command.Type == MessageType.System)
            {
                //　運営からのお知らせ//
                var text = GetContenxt();
                QuestNotesCommon.Manager.UserDataManager.MainView.LogView.AddMessage(text);
                this.TaskSource.TrySetResult(true);
            }
            else
            {
                // The thumbnail string is parsed case-insensitively into NotifyWindowType, and a
                // string that matches no member makes Enum.Parse throw.
                var thumbnail = (NotifyWindowType)Enum.Parse(typeof(NotifyWindowType), GetThumbnail(), true);
                // Tutorial notices are skipped, with the task completed at once, unless
                // ConfigData.IsEnableTutorial is exactly true, so a null setting also skips them.
                if (thumbnail == NotifyWindowType.Tutorial
                    && QuestNotesCommon.Manager.UserDataManager.ConfigData.IsEnableTutorial != true)
                {
                    this.TaskSource.TrySetResult(true);
                    return;
                }

                var type = (NotifyWindowType)Enum.Parse(typeof(NotifyWindowType), GetThumbnail(), true);
                var context = GetContenxt();

                View.DialogView.ShowModalDialogTaskAsync(
                    context,
                    NotifyWindowButton.OK,
                    type)
                .ContinueWith(_ =>
                {
                    // Runs after the dialog task finishes in any state, because ContinueWith with
                    // no options fires for completion, fault or cancellation alike.
                    this.TaskSource.SetResult(true);
                });
            }
        }
    }
}
