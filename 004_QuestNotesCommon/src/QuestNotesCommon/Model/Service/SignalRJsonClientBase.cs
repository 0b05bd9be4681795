/*
 * Sends and receives messages as JSON over SignalR: incoming text is parsed into a callback
 * message and passed to the shared message controller, while outgoing messages are wrapped with
 * TypedJsonObject.Create and sent through Proxy.Invoke along with the user's identity token. Every
 * send is queued on UserDataManager.AsyncContext and carries the isIgnore flag. The reply variants
 * add a continuation: the untyped one simply runs the callback, and the typed one first
 * deserializes the returned string into T.
 */
using System;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// SignalRを使用した通信用サービス用基底クラスです。
    /// Jsonを利用します。
    /// </summary>
    public abstract class SignalRJsonClientBase : SignalRClientBase
    {
        #region メッセージ受信メソッド

        /// <summary>
        /// メッセージを受信した際に処理を行うメソッドです。
        /// </summary>
        /// <param name="content">メッセージ本体</param>
        protected override void OnReceiveMessage(string content)
        {
            // Incoming text is always parsed as the common callback base type and handed unchanged
            // to _messageController, so any further routing happens there.
            CallbackMessageBase message = TypedJsonObject.Deserialize<CallbackMessageBase>(content);
            _messageController.Invoke(message);
        }

        #endregion

        #region 送信サービス

        /// <summary>
        /// メッセージを送信します。
        /// </summary>
        /// <param name="message">送信メッセージ</param>
        /// <param name="isIgnore">ネットワーク状態によって送信処理を行わないときにtrue</param>
        public override void SendMessage(MessageBase message, bool isIgnore = false)
        {
            // The send is queued on the shared async context instead of being invoked directly,
            // and isIgnore is forwarded so that context decides whether to skip it.
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    var json = TypedJsonObject.Create(message);
                    // The token is read when the queued action runs, so a token set after queuing
                    // but before execution is the one sent.
                    var token = UserDataManager.UserToken;
                    if (token == null)
                    {
                        // Without a user token an empty IdentifyToken is still sent, so the hub
                        // method always receives both arguments.
                        token = new IdentifyToken();
                    }
                    Proxy.Invoke("SendJsonTypeMessage", token, json);
                }, isIgnore);
        }

        /// <summary>
        /// メッセージを送信し、返答を受け取るサービスです。
        /// </summary>
        /// <param name="message">送信メッセージ</param>
        /// <param name="callback">返答時に行うメソッド</param>
        /// <param name="isIgnore">ネットワーク状態によって送信処理を行わないときにtrue</param>
        public override void SendReplyMessage(MessageBase message, System.Action callback = null, bool isIgnore = false)
        {
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    var json = TypedJsonObject.Create(message);
                    var token = UserDataManager.UserToken;
                    if (token == null)
                    {
                        token = new IdentifyToken();
                    }
                    // The continuation is attached on the dispatcher, and a null callback turns
                    // the reply into a no-op.
                    Proxy.Invoke("SendReplyJsonTypeMessage", token, json).ContinueWithOnDispatcher(
                        (task) =>
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            });
                }, isIgnore);
        }

        /// <summary>
        /// メッセージを送信し、返答を受け取るサービスです。
        /// </summary>
        /// <typeparam name="T">返答でほしい型</typeparam>
        /// <param name="message">送信メッセージ</param>
        /// <param name="callback">返答時に行うメソッド</param>
        /// <param name="isIgnore">ネットワーク状態によって送信処理を行わないときにtrue</param>
        public override void SendReplyMessage<T>(MessageBase message, Action<T> callback = null, bool isIgnore = false)
        {
            // Unlike the other two senders, this one captures the token at call time, before the
            // request is queued.
            var token = UserDataManager.UserToken;
            if (token == null)
            {
                token = new IdentifyToken();
            }
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    var json = TypedJsonObject.Create(message);
                    Proxy.Invoke<string>("SendReplyJsonTypeMessage", token, json).ContinueWithHandled(
                        (task) =>
                            {
                                if (callback != null)
                                {
                                    // The hub returns a JSON string, which is deserialized only
                                    // when a callback exists; only the callback call itself is
                                    // posted through DispatcherBeginInvoke.
                                    T result = TypedJsonObject.Deserialize<T>(task.Result);
                                    UserDataManager.AsyncContext.DispatcherBeginInvoke(() => callback(result));
                                }
                            });
                }, isIgnore);
        }

        #endregion
    }
}
