/*
 * Sets the current board as the player character's home point by sending a CharacterDataMessage
 * through the QuestNotes client. Invoke queues Run on the dispatcher. Run allows the change only
 * on a board whose ID starts with "http" and whose data is isolated by party. It asks for
 * confirmation only when a home point already exists. TaskSource is completed with true on every
 * path, including cancel and refusal.
 */
using System;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Extend;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Message;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Command
{
    [Category("その他")]
    [Header("ホームポイントへ設定")]
    [Description("現在のボードをホームポイントに設定させます。")]
    [RequiredAPI]
    [Browsable(false)]
    public class HomePointCommand : CommandBase, ICommandRequireOperation
    {
        public override string ToString()
        {
            return string.Format("[{0}]", Name);
        }
    }

    [Dependency.ConsumerType(typeof(HomePointCommand))]
    public class HomePointCommandConsumer : CommandConsumerBase<HomePointCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // Both conditions must hold; any other board gets the error notice in the else branch.
            if (UserDataManager.Character.Board.Id.StartsWith("http") && UserDataManager.BoardData.IsIsolatedByParty)
            {
                if (string.IsNullOrEmpty(UserDataManager.Character.CharacterBase.PlayerCharacter.HomePoint))
                {
                    // ホームポイントが未設定なら
                    SendHomePointMessage();
                    UserDataManager.MainView.LogView.AddMessage("ホームポイントを設定しました。");

                    TaskSource.TrySetResult(true);
                }
                else
                {
                    // ホームポイントが設定済みなら

                    // 確認メッセージを表示
                    var boardId = UserDataManager.Character.Board.GetOriginalId();
                    var notifyMessage = string.Format("[{0}]をホームポイントに設定しますか？", UserDataManager.BoardData.Name, boardId);
                    // The task is completed inside the continuation, so the event waits until the
                    // user closes the dialog. Pressing Cancel completes it without sending
                    // anything.
                    DependencyUtility.Current.ShowNotifyTaskAsync(notifyMessage, NotifyWindowButton.OKCancel, NotifyWindowType.Info)
                        .ContinueWithOnDispatcher(p => 
                        {
                            if (p.Result == true)
                            {
                                SendHomePointMessage();
                                UserDataManager.MainView.LogView.AddMessage("ホームポイントを設定しました。");
                            }
                            TaskSource.TrySetResult(true);
                        }); 
                }
            }
            else
            {
                var notifyMessage = string.Format("[{0}]はホームポイントに設定できません。", UserDataManager.BoardData.Name);
                // Unlike the confirmation above, this notice is not awaited, so the command
                // finishes at once while the dialog is still open.
                DependencyUtility.Current.ShowNotifyTaskAsync(notifyMessage, NotifyWindowButton.OK, NotifyWindowType.Error);

                TaskSource.TrySetResult(true);
            }
        }

        private static void SendHomePointMessage()
        {
            var message = new CharacterDataMessage();
            // The board's original ID is what gets stored, rather than the Board.Id tested in Run.
            message.Value = UserDataManager.Character.Board.GetOriginalId();
            message.Type = CharacterDataType.HomePoint;
            UserDataManager.QuestNotesClient.SendMessage(message);
        }

        public override Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            return null;
        }
    }
}
