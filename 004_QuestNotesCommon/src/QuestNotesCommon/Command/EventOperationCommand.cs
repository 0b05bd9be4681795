/*
 * Defines a command that stops or continues the running event, together with its consumer. Invoke
 * queues Run on the dispatcher. Stop cancels the invoker without setting a result on this
 * command's task, while Continue resumes the invoker and completes the task with true.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 実行中のイベントを中止・続行する命令を表します。
    /// </summary>
    [Header("イベントの操作")]
    [Category("イベント")]
    [Description("実行中のイベントを中止、または続行します。")]
    public class EventOperationCommand : CommandBase
    {
        /// <summary>
        /// 操作の種類を取得または設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("イベントに対する操作の種類を選択します。")]
        public EventOperationType Type { get; set; }

        /// <summary>
        /// Every instance reports None, unlike EventInvokeCommand, which picks the invoke type from
        /// its event ID.
        /// </summary>
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }

        public EventOperationCommand()
            : base()
        {
            Type = EventOperationType.Stop;
        }

        public override string ToString()
        {
            return string.Format("[{0}] {1}", Name, Type.GetText());
        }
    }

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
            // A Type other than Stop or Continue does nothing here and sets no result.
            if (Command.Type == EventOperationType.Stop)
            {
                // Unlike the Continue path, this path sets no result on TaskSource.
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
