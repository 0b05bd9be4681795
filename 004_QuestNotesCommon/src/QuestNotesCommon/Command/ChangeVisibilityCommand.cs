/*
 * Defines a command that shows or hides one character, and its consumer. The consumer follows the
 * same sequence as the other commands: Prepare waits for all character loads, and Invoke queues
 * Run on the dispatcher and returns TaskSource.Task. In the notify role, Run looks up the target
 * and asks it to send a visibility-change message. A missing target only produces an error log,
 * and the task still completes with true.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    [Category("オブジェクト")]
    [Description("オブジェクトの表示・非表示を切り替えます。")]
    [Shared]
    [RequiredAPI]
    [Header("オブジェクトの表示・非表示")]
    public class ChangeVisibilityCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.OwnWithQuest; }
        }

        [Description("対象のオブジェクトを表示するか非表示にするかを設定します。")]
        [Header("表示")]
        public bool IsVisible { get; set; }

        [Description("対象オブジェクトのIDを指定します。")]
        [Required]
        [Header("対象ID")]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        public VariableProperty<string> TargetId { get; set; }

        public override string ToString()
        {
            // Only the command name is shown; the target ID and the visibility flag are not part
            // of the text.
            return string.Format("[{0}]　", Name);
        }

        public ChangeVisibilityCommand()
        {
            TargetId = "";
            // Defaults to hiding, so a command left unedited makes its target invisible.
            IsVisible = false;
        }

    }

    [ConsumerType(typeof (ChangeVisibilityCommand))]
    public class ChangeVisibilityCommandConsumer : CommandConsumerBase<ChangeVisibilityCommand>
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
            if (eventInvoker.IsInNotifyRole())
            {
                // Unlike the object-property command, the ID is resolved only inside the notify
                // role, so other roles skip the lookup entirely.
                var targetId = Command .TargetId.GetActualValue(eventInvoker);
                var character = DataContainerManager.CharacterContainer.Get(targetId);
                if (character != null)
                {
                    // The message itself is built by the character, so this consumer never touches
                    // the message types directly.
                    character.SendChangeVisibilityMessage(Command.IsVisible);
                }
                else
                {
                    MasterUtility.AddLog("キャラクターが見つかりません。", CommandLogType.Error);
                }
            }

            // Uses TrySetResult, so a second completion attempt on the same source does not throw.
            TaskSource.TrySetResult(true);
        }
    }
}
