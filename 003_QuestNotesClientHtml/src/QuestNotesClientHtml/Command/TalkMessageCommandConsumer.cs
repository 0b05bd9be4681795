/*
 * Changes the common talk message consumer only in how it is displayed: it opens the shared HTML
 * message window for itself and keeps that window's Instance as its Viewer.
 */
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Interface;
using QuestNotesCommon.View;

namespace QuestNotesClientHtml.Command
{
    [ConsumerType(typeof(TalkMessageCommand))]
    public class TalkMessageCommandConsumer : QuestNotesCommon.Command.TalkMessageCommandConsumer
    {
        protected override void ShowViewer()
        {
            // ダイアログを表示する//
            QuestNotesClientHtml.View.Main.Window.Message.MessageWindowView.Show(this);
            this.Viewer = QuestNotesClientHtml.View.Main.Window.Message.MessageWindowView.Instance;
        }
    }
}
