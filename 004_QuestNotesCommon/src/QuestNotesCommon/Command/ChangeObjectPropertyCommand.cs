/*
 * Defines a command that pushes a set of board-object properties onto one character, and the
 * consumer that carries it out. Prepare waits for CharacterLoadMonitor.WhenAll. Invoke calls the
 * base, queues Run on the dispatcher and returns TaskSource.Task. Run resolves the target ID,
 * looks up the character and, in the notify role, sends an Update ObjectMessage. The task ends
 * with true whether or not the character exists; a missing one is only logged.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    [Shared]
    [Description("オブジェクトのプロパティを変更します。")]
    [Header("オブジェクトのプロパティ変更")]
    [Category("オブジェクト")]
    [ RequiredAPI]
    public class ChangeObjectPropertyCommand : CommandBase, IBoardObjectCommand
    {
        [Header("プロパティ")]
        [Description("対象のオブジェクトのプロパティを設定します。")]
        public BoardObject BoardObject { get; set; }

        [Required]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Header("対象ID")]
        [Description("対象のオブジェクトのIDを指定します。")]
        public VariableProperty<string> TargetId { get; set; }

        public ChangeObjectPropertyCommand()
        {
            // The string literal goes through the implicit conversion to VariableProperty<string>,
            // so a new command starts with an empty target.
            TargetId = "";
            BoardObject = new BoardObject();
        }

        public override string ToString()
        {
            return string.Format("[{0}]　ターゲット：{1}", Name, TargetId);
        }
    }

    [ConsumerType(typeof(ChangeObjectPropertyCommand))]
    public class ChangeObjectPropertyCommandConsumer : CommandConsumerBase<ChangeObjectPropertyCommand>
    {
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

        private void Run(EventInvoker eventInvoker)
        {
            // Resolved against the invoker when Run executes, so a variable-backed ID gives its
            // current value. This happens before the role check, so it runs even in roles that
            // send nothing.
            var targetId = Command.TargetId.GetActualValue(eventInvoker);
            var character = DataContainerManager.CharacterContainer.Get(targetId);
            if (eventInvoker.IsInNotifyRole())
            {
                if (character != null)
                {
                    var message = new ObjectMessage();
                    message.ObjectId = character.Id;
                    message.BoardObject = Command.BoardObject;
                    message.Type = ObjectMessageType.Update;
                    UserDataManager.QuestNotesClient.SendMessage(message, false);
                }
                else
                {
                    MasterUtility .AddLog("キャラクターが見つかりません。",CommandLogType.Error);
                }
            }
            // Reached on every path, including roles outside notify, so the task returned by
            // Invoke always finishes with true.
            TaskSource.SetResult(true);
        }
    }
}
