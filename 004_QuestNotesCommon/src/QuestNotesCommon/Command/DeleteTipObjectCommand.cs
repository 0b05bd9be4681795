/*
 * Defines a command that deletes the tip object at a given board X/Y position, together with its
 * consumer. Invoke hands Run to the dispatcher and returns the pending task. In Run, only the
 * notify-role side looks up a tip whose Location equals the command's location. If one is found,
 * it is removed from the local board list, flagged IsDeleted and sent in a TipObjectMessage. The
 * task then completes with true on both the found and not-found paths, so a missing tip only
 * produces an error log.
 */
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Command
{
    [Header("チップオブジェクトの削除")]
    [Category("オブジェクト")]
    [Description("チップオブジェクトを削除します。")]
    [RequiredAPI]
    [Shared]
    public class DeleteTipObjectCommand : CommandBase, ILocationCommand
    {
        [Header("X")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("削除するオブジェクトのX座標を指定します。")]
        public VariableProperty<int> LocationX { get; set; }

        [Header("Y")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("削除するオブジェクトのY座標を指定します。")]
        public VariableProperty<int> LocationY { get; set; }

        public DeleteTipObjectCommand()
        {
            LocationX = 0;
            LocationY = 0;
        }

        public override string ToString()
        {
            return string.Format("[{0}] 位置：{1},{2} ", Name, LocationX, LocationY);
        }
    }

    [ConsumerType(typeof(DeleteTipObjectCommand))]
    public class DeleteTipObjectCommandConsumer : CommandConsumerBase<DeleteTipObjectCommand>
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
                var targetPoint = Command.GetLocation(eventInvoker);
                // If several tips share the position, only the first one in list order is removed.
                var tip = UserDataManager.Character.Board.TipObjects.Where(p => p.Location == targetPoint).FirstOrDefault();
                if (tip != null)
                {
                    UserDataManager.Character.Board.TipObjects.Remove(tip);
                    var message = new TipObjectMessage();
                    message.TipObject = tip;
                    // The instance that was just removed is flagged and sent, and this flag is
                    // what marks the message as a deletion rather than a plain tip update.
                    message.TipObject.IsDeleted = true;
                    UserDataManager.QuestNotesClient.SendMessage(message, false);
                }
                else
                {
                    MasterUtility.AddLog("オブジェクトが見つかりません。", CommandLogType.Error);
                }
            }
            // Reached from every branch, including other roles and the not-found case, so the
            // command never holds up the event.
            TaskSource.TrySetResult(true);
        }
    }
}
