/*
 * Defines a command that sets a character's experience points to a given value, together with its
 * consumer. Run is queued on the dispatcher and does its work only on the notify-role side. There
 * it resolves the character ID, logs an error and stops if the container has no such character,
 * and otherwise resolves the value and sends an ExperienceMessage carrying both. Every path
 * completes the task with true without waiting for any reply.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Command
{
    [Header("経験点の操作")]
    [Category("キャラクター")]
    [Description("経験点を操作します。")]
    [RequiredAPI]
    [Shared]
    public class ExperienceCommand : CommandBase
    {
        [Header("対象ID")]
        [Required]
        [Description("経験点を変更するキャラクターのIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> CharacterId { get; set; }

        [Header("値")]
        [Required]
        [Description("対象のキャラクターの経験点を指定した値に変更します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> Value { get; set; }

        public override string ToString()
        {
            // The label shows only the command name, not the target or the value.
            return string.Format("[{0}]　", Name);
        }

        public ExperienceCommand()
        {
            Value = 0;
            CharacterId = "";
        }
    }

    [ConsumerType(typeof(ExperienceCommand))]
    public class ExperienceCommandConsumer : CommandConsumerBase<ExperienceCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                var targetId = Command.CharacterId.GetActualValue(eventInvoker);
                // This only confirms the character is known locally; the experience change itself
                // travels in the message and is not applied on this client.
                if (DataContainerManager.CharacterContainer.Get(targetId) == null)
                {
                    MasterUtility.AddLog("キャラクターが見つかりません。", CommandLogType.Error);
                    // A missing character is logged rather than failed, so the event continues.
                    // The return keeps the message from being sent.
                    TaskSource.TrySetResult(true);
                    return;
                }
                var data = Command.Value.GetActualValue(eventInvoker);
                var message = new ExperienceMessage();
                message.TargetCharacterId = targetId;
                message.Value = data;
                UserDataManager.QuestNotesClient.SendMessage(message, false);
            }
            // Other roles skip straight to here, so they finish at once without sending anything.
            TaskSource.TrySetResult(true);
        }
    }
}
