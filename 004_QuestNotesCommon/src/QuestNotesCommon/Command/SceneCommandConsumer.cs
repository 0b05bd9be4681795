/*
 * Switches the board between an active and an inactive scene, with Round -1 marking the inactive
 * state. Starting a scene moves round -1 to 0, ending one moves any other round to -1, and a board
 * already in the requested state completes at once. Only the notify-role client changes the round,
 * then sends a go-next message if required and completes. Other clients complete when CallNext
 * receives progress from another character.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Scenario;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    [ConsumerType(typeof(SceneCommand))]
    public class SceneCommandConsumer : CommandConsumerBase<SceneCommand>
    {
        /// <summary>
        /// Progress that this character sent is ignored, because its own RoundChange continuation
        /// already completes the task.
        /// </summary>
        public override void CallNext(EventProgress value)
        {
            if(value.FromCharacterId == UserDataManager.Character.Id)
            {
                return;
            }

            this.TaskSource.TrySetResult(true);
        }

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return this.TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            if (this.Command.IsActivate)
            {
                this.StartScene(eventInvoker);
            }
            else
            {
                this.EndScene(eventInvoker);
            }
        }

        private void EndScene(EventInvoker eventInvoker)
        {
            if (UserDataManager.Character.Board.Round != -1)
            {
                this.RoundChange(eventInvoker, -1);
            }
            else
            {
                this.TaskSource.TrySetResult(true);
            }
        }

        private void StartScene(EventInvoker eventInvoker)
        {
            if (UserDataManager.Character.Board.Round == -1)
            {
                this.RoundChange(eventInvoker, 0);
            }
            else
            {
                this.TaskSource.TrySetResult(true);
            }
        }

        private void RoundChange(EventInvoker eventInvoker, int round)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                var task = UserDataManager.ActionManager.RoundChange(round);

                // The notify message and completion happen only in this continuation, after the
                // round change task ends.
                task.ContinueWithIf(p =>
                {
                    if (eventInvoker.IsRequireProgressNotify())
                    {
                        this.SendGoNextMessage(null);
                    }

                    this.TaskSource.TrySetResult(true);
                });
            }
        }
    }
}
