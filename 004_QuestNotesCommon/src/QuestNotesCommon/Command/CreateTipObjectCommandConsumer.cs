/*
 * Places a tip object on the character's board on the UI dispatcher and broadcasts it. Only
 * invokers in the notify role create the tip, and the task completes with true either way. A new
 * tip replaces the first existing tip found at the same location.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// チップオブジェクト作成コマンド消費者。
    /// </summary>
    [Dependency.ConsumerType(typeof(CreateTipObjectCommand))]
    public class CreateTipObjectCommandConsumer : CommandConsumerBase<CreateTipObjectCommand>
    {
        /// <summary>
        /// The returned task completes once Run has finished on the dispatcher.
        /// </summary>
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return this.TaskSource.Task;
        }

        /// <summary>
        /// The tip is created only for notify-role invokers, and the task is set to true in every
        /// case.
        /// </summary>
        private void Run(EventInvoker eventInvoker)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                var location = this.Command.GetLocation(eventInvoker);
                this.ShowTip(location);
            }

            TaskSource.TrySetResult(true);
        }

        private void ShowTip(Location point)
        {
            // Only the first tip found at this location is removed, then the new tip is added, so
            // the new tip takes that cell's place.
            var existTipObject = UserDataManager.Character.Board.TipObjects.Where(p => p.Location == point).FirstOrDefault();
            if (existTipObject != null)
            {
                UserDataManager.Character.Board.TipObjects.Remove(existTipObject);
            }

            var tipObject = new TipObject(this.Command.BoardObject);
            tipObject.Location = point;
            UserDataManager.Character.Board.TipObjects.Add(tipObject);

            // The message carries the same TipObject instance that was just added to the local
            // board.
            var tipMessage = new TipObjectMessage();
            tipMessage.TipObject = tipObject;
            UserDataManager.QuestNotesClient.SendMessage(tipMessage);
        }
    }
}
