/*
 * Defines an event command that scrolls the main view to a character on the board, along with its
 * consumer. Prepare returns a task for every load tracked by CharacterLoadMonitor. Invoke queues
 * Run on the dispatcher and returns TaskSource.Task. Run completes that task once it has focused
 * the board or logged an error.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    [Category("オブジェクト")]
    [Header("オブジェクトのフォーカス")]
    [Description("オブジェクトをフォーカスさせます。")]
    public class FocusCommand : CommandBase
    {
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Header("対象ID")]
        [Description("フォーカスするオブジェクトのIDを指定します。")]
        public VariableProperty<string> TargetCharacterId { get; set; }

        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }

        public FocusCommand()
            : base()
        {
            TargetCharacterId = "";
        }

        public override string ToString()
        {
            return string.Format("[{0}] オブジェクト：{1}", Name, TargetCharacterId);
        }
    }

    [Dependency.ConsumerType(typeof(FocusCommand))]
    public class FocusCommandConsumer : CommandConsumerBase<FocusCommand>
    {
        /// <summary>
        /// The returned task completes when every character load tracked by CharacterLoadMonitor
        /// has finished.
        /// </summary>
        public override Task Prepare(EventInvoker invoker)
        {
            return UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll();
        }

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);

            return TaskSource.Task;
        }

        public override Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            return null;
        }

        private void Run(EventInvoker eventInvoker)
        {
            var targetId = Command.TargetCharacterId.GetActualValue(eventInvoker);
            var character = DataContainerManager.CharacterContainer.Get(targetId);
            // A missing character is logged as an error instead of failing the command. The task
            // is still completed with true below, so the event goes on.
            if (character != null)
            {
                UserDataManager.MainView.FocusBoard(character.Location);
            }
            else
            {
                MasterUtility.AddLog("オブジェクトが見つかりません。", CommandLogType.Error);
            }

            TaskSource.TrySetResult(true);
        }
    }
}
