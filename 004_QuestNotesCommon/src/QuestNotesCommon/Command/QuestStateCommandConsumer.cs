/*
 * Applies a quest state command using a synced context that records the command id. Run clears the
 * event manager on every client and then, only in the notify role, sends a QuestStateMessage with
 * the chosen state. TaskSource is not completed anywhere in this code.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Command
{
    [ConsumerType(typeof(QuestStateCommand))]
    //Do not remove
    public class QuestStateCommandConsumer : CommandConsumerBase<QuestStateCommand, SyncedCommandContext>
    {
        protected override SyncedCommandContext CreateContext()
        {
            // CommandId is filled here so the synced context identifies this command.
            return new SyncedCommandContext()
            {
                CommandId = this.CommandId
            };
        }

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);

            return this.TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            UserDataManager.EventManager.Clear();

            if (eventInvoker.IsInNotifyRole())
            {
                QuestStateMessage message = new QuestStateMessage();
                message.State = this.Command.QuestState;

                UserDataManager.QuestNotesClient.SendMessage(message, false);
            }
        }
    }
}
