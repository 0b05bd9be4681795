/*
 * Carries out a BackgroundCommand on the dispatcher. When this participant holds the notify role,
 * it sends a board image message with the resolved path. It then sets the local background.
 * WaitsLoading decides whether the command completes at once or only once SetBackgroundImage's
 * task is done.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Event;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 背景設定のコマンドを処理するコンシューマー。
    /// </summary>
    [Dependency.ConsumerType(typeof(BackgroundCommand))]
    public class BackgroundCommandConsumer : CommandConsumerBase<BackgroundCommand>
    {

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke<EventInvoker>(Run, eventInvoker);
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            var filepath = Command.FilePath.GetActualValue(eventInvoker);

            // Only the notify-role holder sends the BoardMessage. Every participant that runs this
            // still sets its own background below.
            if (eventInvoker.IsInNotifyRole())
            {
                //  メッセージで要求
                var message = new BoardMessage();
                message.Value = filepath;
                message.Type = BoardMessageType.Image;
                UserDataManager.QuestNotesClient.SendMessage(message, false);
            }


            //  待機する場合は設定が終わるまで終わらない
            if (!Command.WaitsLoading)
            {
                // When not waiting, the task returned by SetBackgroundImage is ignored and the
                // command reports success straight away.
                UserDataManager.MainView.SetBackgroundImage(filepath);
                TaskSource.TrySetResult(true);
            }
            else
            {
                // When waiting, TaskSource is handed to PassThrough with the load task instead of
                // being completed here.
                UserDataManager.MainView.SetBackgroundImage(filepath).PassThrough(TaskSource);
            }

        }
    }
}
