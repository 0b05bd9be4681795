/*
 * Validates a navigate command and passes it to the board navigator as a move request. Invoke
 * hands Run to the async context's dispatcher and returns TaskSource's task, and each rejected
 * case logs a message and completes that task with true. A destination beginning with "http" is
 * treated as an open board and is refused during a quest. Any other value must equal the Id of a
 * board in the scenario data.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    [ConsumerType(typeof(NavigateCommand))]
    //Do not remove
    public class NavigateCommandConsumer : CommandConsumerBase<NavigateCommand>
    {
        /// <summary>
        /// On the accepted path this method does not set TaskSource.
        /// </summary>
        protected void Run(EventInvoker eventInvoker)
        {
            // A navigation that is already pending blocks a new one, and the command still
            // completes with true instead of failing.
            if(UserDataManager.Character.CharacterBase.PlayerCharacter.IsNavigateRequesting())
            {
                UserDataManager.MainView.LogView.AddMessage("既に移動待機中です。");
                TaskSource.TrySetResult(true);
                return;
            }

            var destination = this.Command.Destination.GetActualValue(eventInvoker);

            if(string.IsNullOrEmpty(destination))
            {
                MasterUtility.AddLog("移動先が指定されていません。", CommandLogType.Error);
                TaskSource.TrySetResult(true);
                return;
            }

            if(destination.StartsWith("http"))
            {
                if(UserDataManager.IsInQuest())
                {
                    MasterUtility.AddLog("クエスト中にオープンボードに移動することはできません。", CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                    return;
                }
            }
            else
            {
                //移動先が存在するかをチェック
                if(UserDataManager.ScenarioData.BoardDataList.Where(p => p.Id == destination).FirstOrDefault() == null)
                {
                    MasterUtility.AddLog("ボードが見つかりません。", CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                    return;
                }
            }

            var location = this.GetLocation(eventInvoker);

            bool canCancel = this.CanCancel(eventInvoker);

            // This is set before NavigateRequest, so the navigator already holds the command when
            // the request runs.
            UserDataManager.BoardNavigator.CurrentNavigateCommand = this.Command;
            UserDataManager.BoardNavigator.NavigateRequest(destination, canCancel, location);

            // Only personal invokers are cancelled once the request is issued.
            if(eventInvoker.InvokerType == EventInvokerType.Personal)
            {
                eventInvoker.Cancel();
            }
        }

        /// <summary>
        /// Cancel is allowed only if the command permits it, the invoker is personal and ReadyTask
        /// has finished. A failing check logs an error and forces false, which skips the next
        /// check, so at most one error is logged.
        /// </summary>
        private bool CanCancel(EventInvoker eventInvoker)
        {
            bool canCancel = this.Command.IsAllowCancel;

            if(eventInvoker.InvokerType != EventInvokerType.Personal && canCancel)
            {
                MasterUtility.AddLog("全員イベントでは移動キャンセル可にできません。", CommandLogType.Error);
                canCancel = false;
            }

            if(!UserDataManager.ActionManager.ReadyTask.IsCompleted && canCancel)
            {
                MasterUtility.AddLog("初期イベントでは移動キャンセル可にできません。", CommandLogType.Error);
                canCancel = false;
            }

            return canCancel;
        }

        /// <summary>
        /// Returns NoLocation unless both coordinates resolve to values, and Y is read only when X
        /// is present. For example, X=3 with Y unset gives NoLocation, while X=3 and Y=5 give
        /// Location(3, 5).
        /// </summary>
        private Model.Board.Location GetLocation(EventInvoker eventInvoker)
        {
            var x = this.Command.LocationX.GetActualValue(eventInvoker);

            if(x == null)
                return Model.Board.Location.NoLocation;

            var y = this.Command.LocationY.GetActualValue(eventInvoker);

            if(y == null)
                return Model.Board.Location.NoLocation;

            return new Model.Board.Location(x.Value, y.Value);
        }

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

           UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);

           return this.TaskSource.Task;
        }

        /// <summary>
        /// Background invocation returns null, not a task.
        /// </summary>
        public override Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            return null;
        }
    }
}
