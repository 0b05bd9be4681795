/*
 * Executes MoveCommand after any characters still being loaded have finished. Run acts only in the
 * notify role: it resolves the target and destination, moves or jumps the board object, and calls
 * OperaterGoNext once that task ends. The command works with a synced context that carries its
 * command ID.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// BoardObjectを移動する操作を行う命令を表します。
    /// </summary>
    [ConsumerType(typeof(MoveCommand))]
    public class MoveCommandConsumer : CommandConsumerBase<MoveCommand, SyncedCommandContext>
    {
        /// <summary>
        /// The context carries this consumer's CommandId.
        /// </summary>
        protected override SyncedCommandContext CreateContext()
        {
            return new SyncedCommandContext() { CommandId = CommandId };
        }

        /// <summary>
        /// Waits for the character loads tracked by the action manager, so the target object can be
        /// found when Run looks it up.
        /// </summary>
        public override Task Prepare(EventInvoker invoker)
        {
            // キャラクター読込を考慮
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
            // Outside the notify role, Run returns without moving anything or calling
            // OperaterGoNext.
            if (!eventInvoker.IsInNotifyRole())
            {
                return;
            }
            var location = Command.GetLocation(eventInvoker);
            var id = Command.TargetId.GetActualValue(eventInvoker);

            Task moveTask;
            // A relative move adds the target's current position, looked up as a character; for
            // example, an offset of 2,3 on a character at 10,5 goes to 12,8. If the ID is not a
            // character, the offset is used as an absolute position.
            if (Command.IsRelative)
            {
                var target = DataContainerManager.CharacterContainer.Get(id);
                if (target != null)
                {
                    location.X += target.LocationX;
                    location.Y += target.LocationY;
                }
            }
            // Starts as an already completed task, so OperaterGoNext still runs when the object is
            // missing.
            moveTask = TaskUtility.True;
            var obj = UserDataManager.Scene.GetBoardObject(id);
            if (obj != null)
            {
                // Both-way notification and IgnoreWait are fixed for every move; only Location and
                // Speed come from the command.
                var moveContext = new MoveContext()
                {
                    Location = location,
                    Notification = MoveNotificationType.Both,
                    IgnoreWait = true,
                    Speed = Command.Speed
                };
                if (Command.IsJump)
                {
                    moveTask = obj.Jump(moveContext);
                }
                else
                {
                    moveTask = obj.Move(moveContext);
                }
            }
            else
            {
                MasterUtility.AddLog("オブジェクトが見つかりません。", CommandLogType.Error);
            }

            // Advances once the move task ends, whether or not an object was found.
            moveTask.ContinueWithHandled(p =>
            {
                OperaterGoNext();
            });
        }
    }
}
