/*
 * Tracks whether the local client is in event skip mode, shows the change in the log view, and
 * keeps other players in step. TrySkipMode asks the user through a modal dialog before turning the
 * mode on and, while a board event runs, broadcasts it. EndSkipMode broadcasts the release and
 * turns the mode off. SetSkipState applies skip messages received from other characters. Every
 * change to the flag goes through IsSkipMode, which raises StateChanged only when the value
 * actually changes.
 */
using System;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Model.Event
{
    /// <summary>
    /// イベントスキップ状態を管理、表示するクラス
    /// </summary>
    public class EventSkipState
    {
        /// <summary>
        /// スキップ状態として通信する場合のID
        /// </summary>
        public const string EventSkipId = "@eventSkip";

        /// <summary>
        /// Raised with a null sender whenever IsSkipMode changes value.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Backing field for IsSkipMode; it starts as false.
        /// </summary>
        private bool _isSkipMode;

        private void OnStateChanged(EventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(null, e);
            }
        }

        /// <summary>
        /// スキップモードかを取得、設定する。
        /// </summary>
        public bool IsSkipMode
        {
            get
            {
                return _isSkipMode;
            }

            set
            {
                // Setting the same value again raises no event, so repeated messages do not make
                // listeners refresh again.
                if (_isSkipMode != value)
                {
                    _isSkipMode = value;
                    OnStateChanged(new EventArgs());
                }
            }
        }
       
        /// <summary>
        /// スキップ状態を変更する。
        /// </summary>
        /// <param name="progress">通信内容</param>
        public void SetSkipState(EventProgress progress)
        {
            //自分のスキップ状態を更新しないように
            if (progress.FromCharacterId == UserDataManager.Character.Id)
            {
                // Our own broadcast comes back through the same path and is skipped here, so local
                // state is changed only by TrySkipMode and EndSkipMode.
                return;
            }

            // Only the exact string "True" (what SendSkipMessage writes for true) turns skip on;
            // "False" or any other value is treated as a release.
            if (progress.Value == bool.TrueString)
            {
                // The sender is looked up in the character container only to put its name in the
                // log line.
                var character = DataContainerManager.CharacterContainer.Get(progress.FromCharacterId);

                UserDataManager.MainView.LogView.AddMessage(
                     string.Format(
                        "{0}がイベントをスキップしました。",
                        character.Name)
                     , null);

                IsSkipMode = true;
            }
            else
            {
                var character = DataContainerManager.CharacterContainer.Get(progress.FromCharacterId);

                UserDataManager.MainView.LogView.AddMessage(
                     string.Format(
                        "{0}がイベントスキップを解除しました。",
                        character.Name)
                     , null);

                IsSkipMode = false;
            }
        }
                
        /// <summary>
        /// スキップモードでも終了させたい場合（ボード移動する）
        /// </summary>
        public void EndSkipMode()
        {
            // The release is broadcast before the local flag is cleared; the setter then raises
            // StateChanged only if skip mode was on.
            SendSkipMessage(false);
            IsSkipMode = false;
        }

        /// <summary>
        /// スキップモードにする前にダイアログを表示する。
        /// </summary>
        public Task<bool> TrySkipMode()
        {
            // The returned task finishes false at once when no main event runs, and otherwise only
            // after the dialog closes.
            var taskSource = new TaskCompletionSource<bool>();

            // イベントが実行中か
            if (!UserDataManager.EventManager.HasMainEvent)
            {
                UserDataManager.MainView.LogView.AddMessage("実行中のイベントがありません。", null);
                // Completed synchronously, so awaiting callers continue without any dialog.
                taskSource.SetResult(false);
            }
            else
            {
                string message = "イベントスキップモードにしてよろしいですか？";


                DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Info, null)
                    .ContinueWithIfOnDispatcher(taskResult =>
                        {
                            // Only an explicit OK (true) enables skip mode; cancel or any other
                            // result completes the task with false.
                            if (taskResult.Result == true)
                            {
                                IsSkipMode = true;

                                // イベント起動中は他の人にスキップモードにしたことを通知する。
                                if (UserDataManager.EventManager.HasMainEvent && UserDataManager.Character.Board.IsInvokedEvent)
                                {
                                    SendSkipMessage(true);
                                }

                                taskSource.SetResult(true);
                            }
                            else
                            {
                                taskSource.SetResult(false);
                            }
                        });
            }

            return taskSource.Task;
        }

        /// <summary>
        /// スキップモードの状態を送信する
        /// </summary>
        /// <param name="isSkipping">スキップモードか</param>
        private void SendSkipMessage(bool isSkipping)
        {
            // スキップ状態をイベントを実行中の全員に送る
            var message = new EventGoNextMessage();
            // This reserved command id tells receivers that the message carries skip state, not a
            // normal event step.
            message.CommandId = EventSkipId;
            // bool.ToString gives "True" or "False", matching the string compare in SetSkipState.
            message.Value = isSkipping.ToString();
            message.InvokerType = EventInvokerType.Board;
            // Sent with the board invoker type so that it reaches everyone taking part in the
            // board event.
            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }

    }
}
