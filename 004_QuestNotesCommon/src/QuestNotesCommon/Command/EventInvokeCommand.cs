/*
 * Defines a command that calls another event by ID, with an optional argument, return-value
 * variable, target character and invoker-type override, together with its consumer. The consumer
 * resolves the target character and builds a child EventInvoker from the current one, then routes
 * it. From a personal event, it either runs the child locally or sends an EventInvokeMessage and
 * waits on a task from OtherEventContainer. From a board event, it runs the child as a personal
 * event or through the normal invoke path. Whichever task it waits on, success completes this
 * command with true and failure breaks the calling invoker.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Command
{
    [Header("イベントの呼び出し")]
    [Category("イベント")]
    [Description("イベントを呼び出します。")]
    [RequiredAPI("個人イベントの場合は除きます。")]
    [Shared("個人イベントの場合は除きます。")]
    public class EventInvokeCommand : CommandBase
    {
        /// <summary>
        /// An event ID beginning with "http" gives CommandInvokeType.None, and any other ID gives
        /// Own. The check is case-sensitive, and EventId must not be null when it runs.
        /// </summary>
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                if (EventId.StartsWith("http"))
                {
                    return CommandInvokeType.None;
                }
                return CommandInvokeType.Own;
            }
        }

        [Header("タイプ上書き")]
        [Description("実行するイベントの種類を設定します。")]
        public EventInvokerType InvokerType { get; set; }

        [Header("イベントID")]
        [Required]
        [Description("呼び出すイベントのIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public string EventId { get; set; }

        [Header("引数")]
        [Description("呼び出すイベントに与える引数を設定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> ArgumentVariableId { get; set; }

        [Header("戻り値")]
        [Description("戻り値を設定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableId ReturnValueVariableId { get; set; }

        [Header("キャラクターID")]
        [Description("イベントが実行されるキャラクターのIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> TargetCharacterId { get; set; }

        [Header("バックグラウンド")]
        [Description("バックグランドイベントかを指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public bool IsBackground { get; set; }

        public EventInvokeCommand()
        {
            TargetCharacterId = "";
            ArgumentVariableId = "";
            ReturnValueVariableId = "";
            EventId = "";
            InvokerType = EventInvokerType.Inherit;
        }

        public override string ToString()
        {
            // The event is looked up on every call to show its name; if the lookup fails, only the
            // raw ID appears.
            var eventData = UserDataManager.EventManager.GetEventData(EventId);
            var invokeTypeString = "";
            if (InvokerType != EventInvokerType.Inherit)
            {
                invokeTypeString = string.Format("({0})", LabelAttribute.GetText(InvokerType, null));
            }
            if (eventData != null)
            {
                return string.Format("[{0}] ID：{1} {2} ", Name, EventId + ":" + eventData.Name, invokeTypeString);
            }
            else
            {
                return string.Format("[{0}] ID：{1} {2} ", Name, EventId, invokeTypeString);
            }
        }
    }

    [ConsumerType(typeof(EventInvokeCommand))]
    public class EventInvokeCommandConsumer : CommandConsumerBase<EventInvokeCommand>
    {
        /// <summary>
        /// Set at the start of each Run and read by CreateEventInvoker and IsPersonalEvent; a
        /// non-empty value forces the personal path.
        /// </summary>
        private string _targetCharacterId;

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            Run(eventInvoker);
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // Resolved against the Invoker property rather than the parameter. It must be assigned
            // before CreateEventInvoker runs, because that method reads it.
            _targetCharacterId = Command.TargetCharacterId.GetActualValue(Invoker);
            // The child invoker is built before the event is checked, so the argument and return
            // variables are resolved even if the event turns out to be missing.
            var newInvoker = CreateEventInvoker(eventInvoker);
            var eventData = UserDataManager.EventManager.GetEventData(Command.EventId);
            if (eventData == null)
            {
                // Run is called directly from Invoke instead of being queued, so the log is pushed
                // onto the dispatcher. The command still completes with true, so the caller
                // carries on.
                UserDataManager.AsyncContext.DispatcherBeginInvoke(
                    () => MasterUtility.AddLog("イベントが見つかりません。", CommandLogType.Error));
                TaskSource.TrySetResult(true);
                return;
            }
            // The branch follows the calling invoker's type, not the child's, even though
            // CreateEventInvoker may have switched the child to Personal.
            if (eventInvoker.InvokerType == EventInvokerType.Personal)
            {
                InvokeByPersonal(newInvoker);
            }
            else
            {
                InvokeByBoardEvent(newInvoker, eventData);
            }
        }

        /// <summary>
        /// Returns true when a target character was given (which is logged as info), when the child
        /// invoker is Personal, or when it is Inherit and the event data is Personal. Example:
        /// Inherit with event data Personal gives true, while Inherit with any other data type
        /// gives false.
        /// </summary>
        private bool IsPersonalEvent(EventData eventData, EventInvoker invoker)
        {
            if (!string.IsNullOrEmpty(_targetCharacterId))
            {
                UserDataManager.AsyncContext.DispatcherBeginInvoke(() => MasterUtility.AddLog("対象キャラクターがいる場合は個人イベントになります。", CommandLogType.Info));
                return true;
            }
            if (invoker.InvokerType == EventInvokerType.Personal)
            {
                return true;
            }
            if (invoker.InvokerType == EventInvokerType.Inherit && eventData.InvokerType == EventInvokerType.Personal)
            {
                return true;
            }
            return false;
        }

        private void InvokeByBoardEvent(EventInvoker newInvoker, EventData eventData)
        {
            if (IsPersonalEvent(eventData, newInvoker))
            {
                if (!string.IsNullOrEmpty(_targetCharacterId))
                {
                    // Only the targeted case sets IsRequireEndNotify; calls without a target
                    // character leave the value unchanged.
                    newInvoker.IsRequireEndNotify = true;
                }
                var task = UserDataManager.EventManager.InvokePersonalEvent(newInvoker);
                ContinueWith(task);
            }
            else
            {
                InvokeEvent(newInvoker);
            }
        }

        /// <summary>
        /// Runs the child here when IsRequiredToRunByOwn returns true for the calling Invoker.
        /// Otherwise it sends an EventInvokeMessage addressed with the actor ID and waits on the
        /// task that OtherEventContainer creates for the child.
        /// </summary>
        private void InvokeByPersonal(EventInvoker newInvoker)
        {
            var actorId = newInvoker.ActorCharacterId;
            if (newInvoker.IsRequiredToRunByOwn(Invoker))
            {
                InvokeEvent(newInvoker);
            }
            else
            {
                EventInvokeMessage message = newInvoker.CreateEventInvokeMessage(actorId);
                UserDataManager.QuestNotesClient.SendMessage(message, false);
                var task = UserDataManager.EventManager.OtherEventContainer.CreateEventTask(newInvoker);
                ContinueWith(task);
            }
        }

        /// <summary>
        /// A target character takes priority: it sets the actor, forces Personal, and skips the
        /// InvokerType override. IsBackground is copied only together with a non-Inherit override.
        /// The argument and return-variable ID are resolved against the parent invoker, so they
        /// read the caller's variables.
        /// </summary>
        private EventInvoker CreateEventInvoker(EventInvoker eventInvoker)
        {
            var newInvoker = new EventInvoker(eventInvoker);
            newInvoker.EventIdOrUrl = Command.EventId;
            if (!string.IsNullOrEmpty(_targetCharacterId))
            {
                newInvoker.ActorCharacterId = _targetCharacterId;
                newInvoker.InvokerType = EventInvokerType.Personal;
            }
            else if (Command.InvokerType != EventInvokerType.Inherit)
            {
                newInvoker.InvokerType = Command.InvokerType;
                newInvoker.IsBackground = Command.IsBackground;
            }
            newInvoker.Argument = Command.ArgumentVariableId.GetActualValue(eventInvoker);
            newInvoker.ReturnValueVariableId = Command.ReturnValueVariableId.GetActualId(eventInvoker);
            return newInvoker;
        }

        private void InvokeEvent(EventInvoker newInvoker)
        {
            var task = UserDataManager.EventManager.Invoke(newInvoker);
            ContinueWith(task);
        }

        /// <summary>
        /// The result is handled on the dispatcher. True finishes this command, while false breaks
        /// the calling invoker instead of completing the task here.
        /// </summary>
        private void ContinueWith(Task<bool> task)
        {
            task.ContinueWithOnDispatcher(p =>
            {
                if (p.Result)
                {
                    TaskSource.TrySetResult(true);
                }
                else
                {
                    Invoker.Break();
                }
            });
        }
    }
}
