/*
 * Shows or hides one part of the layout root on the dispatcher, following a system control
 * command, and then completes the command's task. Hide maps to Collapsed and every other command
 * type to Visible. The target is chosen by ControlType: party tag, guest tag, board or page
 * message view. Any other target only shows the not-implemented notice.
 */
using System.Threading.Tasks;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Event;

namespace QuestNotesClientHtml.Command
{
    [ConsumerType(typeof(SystemControlCommand))]
    public class SystemControlCommandConsumer : CommandConsumerBase<SystemControlCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            QuestNotesCommon.Manager.UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return this.TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            var visibility = Visibility.Visible;
            // Any ControlCommandType other than Hide counts as a show request.
            if (this.Command.ControlCommandType == SystemControlCommandType.Hide)
            {
                visibility = Visibility.Collapsed;
            }

            //　対象のUIエレメントを取得
            if (this.Command.ControlType == SystemControlType.Party)
            {
                UserDataManager.GetLayoutRootView().PartyTagView.Visibility = visibility;
            }
            else if (this.Command.ControlType == SystemControlType.Guest)
            {
                UserDataManager.GetLayoutRootView().GuestTagView.Visibility = visibility;
            }
            else if (this.Command.ControlType == SystemControlType.Board)
            {
                // The board takes a boolean instead of a Visibility, so Visible becomes true and
                // Collapsed becomes false.
                UserDataManager.GetLayoutRootView().BoardView.IsVisible = visibility == Visibility.Visible;
            }
            else if (this.Command.ControlType == SystemControlType.NoticeLog)
            {
                UserDataManager.GetLayoutRootView().PageMessageView.Visibility = visibility;
            }
            else
            {
                NotImplementedUtility.ShowNotImpletedText();
            }

            // Reached from every branch, including the not-implemented one, so the task always
            // completes.
            this.TaskSource.TrySetResult(true);
        }
    }
}
