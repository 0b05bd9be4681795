/*
 * Branches an event on a trigger. The consumer resolves a character, evaluates the trigger against
 * it, and passes TrueEventId or FalseEventId to InvokeEventOrServiceNotice. Unlike most consumers
 * here, Invoke calls Run synchronously instead of through the dispatcher. Run does its work only
 * when the invoker is in the notify role.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Message;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Command
{
    [Shared("個人イベントの場合は除きます。")]
    [Category("基本")]
    [Header("条件分岐")]
    [Description("条件によりコマンドを分岐させます。")]
    [RequiredAPI("個人イベントの場合は除きます。")]
    public class IfCommand : CommandBase
    {
        [Description("条件とするトリガーを設定します。")]
        [Header("条件")]
        public TriggerBase Trigger { get; set; }

        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Description("トリガーに使用するキャラクターのIDを設定します。")]
        [Header("キャラクターID")]
        public VariableProperty<string> CharacterId { get; set; }

        /// <summary>
        /// These are the IDs handed to InvokeEventOrServiceNotice when the trigger is true or
        /// false.
        /// </summary>
        public string TrueEventId{ get; set; }
        public string FalseEventId { get; set; }

        [Description("条件が満たされない場合の分岐を作るかどうかを設定します。")]
        [Header("偽文に分岐")]
        public bool IsFalseEventNodeEnabled { get; set; }

        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }

        public IfCommand()
            : base()
        {
            CharacterId = "";
            IsFalseEventNodeEnabled = false;
        }

        public override string ToString()
        {
            // Trigger is optional, so the summary shows only the name when it is null.
            if (Trigger != null)
            {
                return string.Format("[{0}] {1}", Name, Trigger.ToString());
            }
            else
            {
                return string.Format("[{0}]", Name);
            }
        }
    }

    [Dependency.ConsumerType(typeof(IfCommand))]
    public class IfCommandConsumer : ParentCommandConsumerBase<IfCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            Run(eventInvoker);

            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                // A null or empty value falls back to the character in the current operate
                // context. For example, a blank CharacterId makes the trigger test the operating
                // player's own character.
                var id = Command.CharacterId.GetActualValue(eventInvoker);
                if (string.IsNullOrEmpty(id))
                {
                    id = UserDataManager.OperateContext.GetCharacter().Id;
                }
                // The lookup may return null, and the trigger is still evaluated with that null
                // character.
                var character = DataContainerManager.CharacterContainer.Get(id);

                // With no trigger set, neither branch is invoked.
                if (Command.Trigger != null)
                {
                    var triggerContext = new TriggerContext(character);
                    triggerContext.Invoker = eventInvoker;

                    if (Command.Trigger.IsTriggered(triggerContext))
                    {
                        InvokeEventOrServiceNotice(Command.TrueEventId);
                    }
                    else
                    {
                        InvokeEventOrServiceNotice(Command.FalseEventId);
                    }
                }
            }
        }
    }
}
