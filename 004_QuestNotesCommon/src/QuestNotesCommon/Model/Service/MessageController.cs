/*
 * Routes server messages to the consumer registered for their type and runs that consumer through
 * the dispatcher. Private chat echoes are routed the same way, but they are flagged and stamped
 * with a sender first.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// サーバーから受け取ったメッセージを、ConsumerContainer に登録された処理クラスに振り分けるクラスです。
    /// </summary>
    public class MessageController
    {
        /// <summary>
        /// 受信したメッセージの処理クラスをディスパッチャーで実行します。
        /// </summary>
        /// <param name="message">受信したメッセージ</param>
        public void Invoke(CallbackMessageBase message)
        {
            if (message == null)
            {
                return;
            }
            // The message is recorded for reports before the consumer lookup, so messages that
            // have no consumer are kept too.
            ReportLog.RecevedMessage = message;

            var consumer = ConsumerContainer.Get<MessageConsumerBase, CallbackMessageBase>(message);
            if (consumer == null)
            {
                return;
            }
            UserDataManager.AsyncContext.DispatcherBeginInvoke(consumer.Invoke);
        }

        /// <summary>
        /// 個別チャットの送信が届いたときに、送ったメッセージを自分の発言として処理します。
        /// </summary>
        /// <param name="message">送信したメッセージ</param>
        public void InvokePrivateCallback<T>(T message) where T : BroadcastMessageBase
        {
            if (message == null)
            {
                return;
            }
            // An echo without a sender ID is attributed to the current character, so consumers
            // treat it as the user's own line.
            if (string.IsNullOrEmpty(message.FromCharacterId))
            {
                message.FromCharacterId = UserDataManager.Character.Id;
            }

            var consumer = ConsumerContainer.Get<BroadcastMessageConsumerBase<T>, T>(message);
            if (consumer == null)
            {
                return;
            }
            // The flag is set before dispatching, so the consumer already sees it when Invoke
            // runs.
            consumer.IsPrivateCallback = true;
            UserDataManager.AsyncContext.DispatcherBeginInvoke(consumer.Invoke);
        }
    }
}
