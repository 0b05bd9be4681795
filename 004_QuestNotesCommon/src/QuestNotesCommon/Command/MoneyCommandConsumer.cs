/*
 * Executes MoneyCommand. Invoke queues Run on the dispatcher and returns TaskSource.Task. Run acts
 * only where the invoker holds the notify role: it checks that the target character exists and
 * sends a MoneyMessage through the client. The money itself is not changed in this file.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 所持金を操作するコマンドのロジックを表します。
    /// </summary>
    [ConsumerType(typeof(MoneyCommand))]
    public class MoneyCommandConsumer : CommandConsumerBase<MoneyCommand>
    {

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
           
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // Outside the notify role nothing is sent, but the command still completes.
            if (eventInvoker.IsInNotifyRole())
            {
                var replacedId = Command.CharacterId.GetActualValue(eventInvoker);
                // A missing character logs an error and ends the command without sending anything.
                if (DataContainerManager.CharacterContainer.Get(replacedId) == null)
                {
                    MasterUtility.AddLog("キャラクターが見つかりません。", CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                    return;
                }

                SendMoneyMessage(eventInvoker, replacedId);
            }
            TaskSource.TrySetResult(true);
        }

        private void SendMoneyMessage(EventInvoker eventInvoker, string replacedId)
        {
            // Value is resolved at send time; a negative result is sent as is, so the same command
            // can reduce money.
            var value = Command.Value.GetActualValue(eventInvoker);
            var message = new MoneyMessage();
            message.TargetCharacterId = replacedId;
            message.Value = value;
            UserDataManager.QuestNotesClient.SendMessage(message);
        }
    }
}
