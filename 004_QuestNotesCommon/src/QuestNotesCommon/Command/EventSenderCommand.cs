/*
 * Defines a hidden command that saves the state of a personal event so the event can resume after
 * a logout, together with its consumer. Run is queued on the dispatcher. It refuses with an error
 * log when the scene is active, when the event is not personal, or when the invoker has no event
 * ID (a preview). Otherwise it serializes the whole invoker, stores the result as the player
 * character's EventPosition, and sends the same data in a CharacterDataMessage. The task completes
 * with true whether or not anything was saved.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Command
{
    [Header("イベントの状態保存")]
    [Category("イベント")]
    [Description("個人イベントの状態を保存します。イベントが終了せずにログアウトした際に保存した位置から再開できます。")]
    [Browsable(false)]
    [RequiredAPI]
    public class EventSenderCommand : CommandBase
    {
        public override string ToString()
        {
            return string.Format("[{0}]", Name);
        }
    }

    [ConsumerType(typeof(EventSenderCommand))]
    public class EventSenderCommandConsumer : CommandConsumerBase<EventSenderCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // The checks run in this order, so only the first failing condition is logged.
            if (UserDataManager.IsActiveScene)
            {
                MasterUtility.AddLog("アクティブシーンでは保存できません。", CommandLogType.Error);
            }
            else if (eventInvoker.InvokerType != EventInvokerType.Personal)
            {
                MasterUtility.AddLog("個人イベント以外は保存できません。", CommandLogType.Error);
            }
            else if (string.IsNullOrEmpty(eventInvoker.EventIdOrUrl))
            {
                MasterUtility.AddLog("プレビューは保存できません。", CommandLogType.Error);
            }
            else
            {
                var serializeData = SerializeUtility.Serialize(eventInvoker);
                // The local copy is set before the message is sent, so this client already holds
                // the position it reports.
                UserDataManager.Character.CharacterBase.PlayerCharacter.EventPosition = serializeData;
                var message = new CharacterDataMessage();
                message.Value = serializeData;
                message.Type = CharacterDataType.EventPosition;
                UserDataManager.QuestNotesClient.SendMessage(message, false);
            }
            TaskSource.TrySetResult(true);
        }

        /// <summary>
        /// Run as a background event, this consumer returns null instead of a task.
        /// </summary>
        public override Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            return null;
        }
    }
}
