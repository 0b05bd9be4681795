/*
 * Defines a board command that deletes one object by ID, together with the consumer that runs it.
 * Invoke hands Run to the dispatcher and returns the pending task at once. Run resolves the ID
 * through the variable system and looks it up in the character container. Only the notify-role
 * side removes the object from the scene and sends a delete ObjectMessage as a reply. Every path
 * completes the task with true, so the calling event continues even when nothing was deleted.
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
    [Header("オブジェクトの削除")]
    [Category("オブジェクト")]
    [Description("オブジェクトを削除します。")]
    [RequiredAPI]
    [Shared]
    public class DeleteObjectCommand : CommandBase
    {
        [Header("対象ID")]
        [Required]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Description("削除するオブジェクトのIDを指定します。")]
        public VariableProperty<string> ObjectId { get; set; }

        public DeleteObjectCommand()
        {
            ObjectId = "";
        }

        public override string ToString()
        {
            return string.Format("[{0}] 対象ID：{1} ", Name, ObjectId);
        }
    }

    [ConsumerType(typeof(DeleteObjectCommand))]
    public class DeleteObjectCommandConsumer : CommandConsumerBase<DeleteObjectCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // The lookup runs before the role check, but only the notify-role side acts on the
            // result; every other participant just completes the task.
            var objectId = Command.ObjectId.GetActualValue(eventInvoker);
            var obj = DataContainerManager.CharacterContainer.Get(objectId);
            if (eventInvoker.IsInNotifyRole())
            {
                if (obj != null)
                {
                    UserDataManager.Scene.RemoveCharacter(obj);
                    var message = new ObjectMessage();
                    message.ObjectId = obj.Id;
                    message.Type = ObjectMessageType.Delete;
                    // The task is completed from the reply callback, so the event does not move on
                    // until the client invokes that callback.
                    UserDataManager.QuestNotesClient.SendReplyMessage(message, () => TaskSource.TrySetResult(true), false);
                }
                else
                {
                    // A missing object is logged as an error but not treated as a failure, because
                    // the task still completes with true.
                    MasterUtility.AddLog("オブジェクトが見つかりません。", CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                }
            }
            else
            {
                TaskSource.TrySetResult(true);
            }
        }
    }
}
