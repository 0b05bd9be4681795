/*
 * Asks the player to confirm resetting their character's class and status, and sends a reset
 * request to the server only when they confirm. The command carries no settings of its own. Its
 * consumer shows the dialog on the dispatcher and completes the command's task once the dialog
 * closes, whichever button was chosen.
 */
using Bridge;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using PhoneGapSharpCore;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// キャラクターのステータスをリセットする
    /// </summary>
    [RequiredAPI]
    [Description("キャラクターのステータスをリセットします。")]
    [Header("ステータスのリセット")]
    [Category("キャラクター")]
    [Browsable(false), Shared]
    public class ResetStatusCommand : CommandBase
    {
        /// <summary>
        /// Shows only the command name in brackets, because there are no parameters to list.
        /// </summary>
        public override string ToString()
        {
            return String.Format("[{0}] ",
                Name);
        }
    }


    [ConsumerType(typeof(ResetStatusCommand))]
    public class ResetStatusCommandConsumer : CommandConsumerBase<ResetStatusCommand>
    {
        /// <summary>
        /// The returned task stays pending until the dialog continuation in Run sets it, so callers
        /// waiting on the command also wait for the player's answer.
        /// </summary>
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            //メインスレッドから開始する
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);

            return this.TaskSource.Task;
        }


        private void Run(EventInvoker eventInvoker)
        {
            int honor = UserDataManager.User.Honor;
            // The prompt includes the player's current honor points.
            string message = "キャラクターのクラスとステータスをリセットしてもよろしいですか？" + Environment.NewLine + "(所持名誉点: " + honor + ")";
            DependencyUtility.Current
                .ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Info)
                .ContinueWithHandled(p =>
                {

                    // Any result other than true, such as Cancel, skips the send but still
                    // completes the command.
                    if (p.Result == true)
                    {
                        var message1 = new ResetCharacterMessage();
                        UserDataManager.QuestNotesClient.SendMessage(message1);
                    }

                    // TrySetResult does not throw if the task has already been completed.
                    this.TaskSource.TrySetResult(true);
                });
        }
    }
}
