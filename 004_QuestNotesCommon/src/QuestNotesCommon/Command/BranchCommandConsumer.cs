/*
 * Evaluates a BranchCommand directly inside Invoke rather than on the dispatcher, and returns
 * TaskSource's task. Only the notify-role holder checks the branches, using the operated
 * character's record from CharacterContainer. It passes the first matching branch's event ID, or
 * FalseEventId, to InvokeEventOrServiceNotice.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 条件分岐のコマンドを扱うコンシューマー
    /// </summary>
    [Dependency.ConsumerType(typeof(BranchCommand))]
    public class BranchCommandCommandConsumer : ParentCommandConsumerBase<BranchCommand>
    {

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            this.Run(eventInvoker);
            return TaskSource.Task;
        }



        private void Run(EventInvoker eventInvoker)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                //  実行担当の場合
                var command = Command;
                // The operated character is looked up again by its ID in CharacterContainer, and
                // that record is what each trigger tests.
                var character = DataContainerManager.CharacterContainer.Get(UserDataManager.OperateContext.GetCharacter().Id);
                // Stops at the first match in list order. For example, if the first two triggers
                // are false and the third is true, the third entry's EventId is used.
                var branch = command.Branchs.Where(p => p.IsTriggered(character, eventInvoker)).FirstOrDefault();
                if (branch != null)
                {
                    // 次のイベントがあれば呼び出す。
                    InvokeEventOrServiceNotice(branch.EventId, null);
                }
                else
                {
                    // 次のイベントがあれば呼び出し
                    InvokeEventOrServiceNotice(command.FalseEventId, null);
                }
            }
        }

    }
}
