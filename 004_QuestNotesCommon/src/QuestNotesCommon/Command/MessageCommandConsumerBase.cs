/*
 * Binds the generic message consumer to MessageCommand and runs it asynchronously: Invoke queues
 * ShowMessage on the dispatcher and returns TaskSource.Task, which completes when the message is
 * finished. InvokingTask exposes a separate source, _runTaskSource, which the dispatched call is
 * passed through to.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    public abstract class MessageCommandConsumerBase : MessageCommandConsumer<MessageCommand>, IAsyncCommandConsumer
    {
        public MessageCommandConsumerBase()
            : base()
        {
            _runTaskSource = new TaskCompletionSource<bool>();
        }

        private TaskCompletionSource<bool> _runTaskSource;

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(ShowMessage, eventInvoker).PassThrough(_runTaskSource);
            return TaskSource.Task;
        }

        /// <summary>
        /// Content and Thumbnail are resolved with the current Invoker, so references inside them
        /// are expanded.
        /// </summary>
        public override string GetContenxt()
        {
            return Command.Content.GetActualValue(Invoker);
        }

        public override string GetThumbnail()
        {
            return Command.Thumbnail.GetActualValue(Invoker);
        }

        public virtual Task InvokingTask
        {
            get { return _runTaskSource.Task; }
        }
    }

}
