/*
 * Runs a BoardEffectCommand as a synchronised step. Prepare waits for character loading, Invoke
 * queues Run on the dispatcher, and Run builds an ActionData from the resolved source, target,
 * location and effect list. A hitting action is broadcast as a ResultData, and the operator moves
 * on once the broadcast task continues. Otherwise the operator moves on straight away. Only the
 * notify-role holder builds or sends anything.
 */
using System.Linq;
using QuestNotesCommon.Utility;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Service;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// ボード上でエフェクトを発生させるコマンドを処理する要素。
    /// </summary>
    [Dependency.ConsumerType(typeof(BoardEffectCommand))]
    public class BoardEffectCommandConsumer : CommandConsumerBase<BoardEffectCommand, SyncedCommandContext>
    {
        /// <summary>
        /// The synced context is tagged with this consumer's CommandId.
        /// </summary>
        protected override SyncedCommandContext CreateContext()
        {
            return new SyncedCommandContext() { CommandId = CommandId };
        }

        /// <summary>
        /// Returns the WhenAll task of CharacterLoadMonitor, so preparation completes only after
        /// every monitored character load has finished.
        /// </summary>
        public override Task Prepare(EventInvoker invoker)
        {
            return UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll();
        }

        public override System.Threading.Tasks.Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke<EventInvoker>(Run, eventInvoker);
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // Participants outside the notify role return here without building an action.
            if (!eventInvoker.IsInNotifyRole())
            {
                //  実行権限がない場合は、何もしない。
                return;
            }

            // Resolved through ILocationCommandExtend from LocationX and LocationY for this event.
            var location = this.Command.GetLocation(eventInvoker);

            var targetId = Command.TargetCharacterId.GetActualValue(eventInvoker);

            // The target stays an empty string when the resolved ID matches no character;
            // otherwise the container's own Id is used.
            var targetToId = "";
            var target = DataContainerManager.CharacterContainer.Get(targetId);
            if (target != null)
            {
                targetToId = target.Id;
            }
            // "@board" stands as the source unless FromCharacterId resolves to a known character.
            // For example, an empty FromCharacterId keeps fromid as "@board".
            var fromid = "@board";
            var from = Command.FromCharacterId.GetActualValue(eventInvoker);
            if(!string.IsNullOrEmpty(from))
            {
                var fromCharacter = DataContainerManager.CharacterContainer.Get(from);
                if(fromCharacter != null)
                {
                    fromid = fromCharacter.Id;
                }
            }
            var action = ActionData.Create(fromid, targetToId, location, Command.Effects);
            // Every effect that RecurrenceChange hands to the lambda gets Invoker set to the
            // current event.
            EffectUtility.RecurrenceChange(action.EffectList, eff =>
            {
                eff.Invoker = eventInvoker;
            });
            // Only a result of HitResult.Hit is broadcast; any other result skips straight to
            // OperaterGoNext.
            if (action.IsValid() == HitResult.Hit)
            {
                action.SetTargetEach(null);
                var call = ResultData.Create(action, null);
                // The operator's character ID is passed to Broadcast.
                var operater = UserDataManager.OperateContext.GetCharacter().Id;
                call.Broadcast(false, false, operater).ContinueWithOnDispatcher(p =>
                {
                    // Runs on the dispatcher after the broadcast task finishes, so the event does
                    // not move on before it completes.
                    OperaterGoNext();
                });
            }
            else
            {
                OperaterGoNext();
            }


        }


    }
}
