using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Command
{
    [ConsumerType(typeof(EventOperationCommand))]
    public class EventOperationCommandConsumer : CommandConsumerBase<EventOperationCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
            return Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            if (Command.Type == EventOperationType.Stop)
            {
                eventInvoker.Cancel();
            }
            else if (Command.Type == EventOperationType.Continue)
            {
                eventInvoker.Continue();
                TaskSource.SetResult(true);
            }
        }
    }
}
