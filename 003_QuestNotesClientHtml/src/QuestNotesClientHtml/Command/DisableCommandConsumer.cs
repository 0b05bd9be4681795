/*
 * Handles a disable command by queuing the work onto the dispatcher and completing the command's
 * task source after the UI is updated. For the Message type it switches chat on the log view. For
 * the Board type it logs one of two fixed notices and switches board input. Both flags are set to
 * the inverse of IsDisabled.
 */
using System.Threading.Tasks;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;
using QuestNotesClientHtml.View.Main.Log;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Event;

namespace QuestNotesClientHtml.Command
{
    [ConsumerType(typeof(DisableCommand))]
    public class DisableCommandConsumer : CommandConsumerBase<DisableCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            // Run executes later on the dispatcher, so the caller gets back a task that finishes
            // only when Run sets its result.
            QuestNotesCommon.Manager.UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return this.TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // Any other DisableType changes nothing but still completes the task.
            if (this.Command.DisableType == QuestNotesCommon.Command.DisableType.Message)
            {
                ((LogView)UserDataManager.GetLayoutRootView().LogView).IsChatEnabled = !this.Command.IsDisabled;
            }
            else if (this.Command.DisableType == QuestNotesCommon.Command.DisableType.Board)
            {
                if (this.Command.IsDisabled)
                {
                    QuestNotesCommon.Manager.UserDataManager.MainView.LogView.AddMessage("ボードの操作を禁止しました。");
                }
                else
                {
                    QuestNotesCommon.Manager.UserDataManager.MainView.LogView.AddMessage("ボードの操作禁止を解除しました。");
                }
                // IsDisabled true sets IsEnabledBoardByCommand to false, and false re-enables the
                // board.
                UserDataManager.GetLayoutRootView().IsEnabledBoardByCommand = !this.Command.IsDisabled;
            }

            this.TaskSource.TrySetResult(true);
        }
    }
}
