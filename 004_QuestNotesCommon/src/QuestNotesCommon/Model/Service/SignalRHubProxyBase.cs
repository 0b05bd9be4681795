/*
 * Base for SignalR hub proxies: a derived class supplies the transport-specific Invoke and Dispose
 * and calls the two protected hooks when its connection delivers a message or closes. The hooks
 * turn those calls into the ReceivedMessage and Disconnected events that the rest of the program
 * subscribes to.
 */
using System;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// SignalRのハブを呼び出すプロキシの基底クラスです。
    /// 端末ごとの接続(スクリプトのSignalRクライアントなど)を包みます。
    /// </summary>
    public abstract class SignalRHubProxyBase : ISignalRHubProxy
    {
        /// <summary>
        /// ハブからメッセージを受け取ったときに発生します。
        /// </summary>
        public event EventHandler<EventArgs<string>> ReceivedMessage;

        /// <summary>
        /// 接続が切れたときに発生します。
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// 結果を返さないハブのメソッドを呼び出します。
        /// </summary>
        public abstract Task Invoke(string method, params object[] args);

        /// <summary>
        /// 結果を返すハブのメソッドを呼び出します。
        /// </summary>
        public abstract Task<T> Invoke<T>(string method, params object[] args);

        /// <summary>
        /// 接続を閉じます。
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// ハブからメッセージを受け取ったときに呼び出します。
        /// </summary>
        /// <param name="content">メッセージ本体</param>
        protected virtual void OnRecieveMessage(string content)
        {
            // With no subscribers the message is simply dropped; nothing is queued for handlers
            // attached later.
            if (this.ReceivedMessage != null)
            {
                this.ReceivedMessage(this, new EventArgs<string>(content));
            }
        }

        /// <summary>
        /// 接続が切れたときに呼び出します。
        /// </summary>
        protected virtual void OnDisconnected()
        {
            if (this.Disconnected != null)
            {
                // Derived classes call this once the connection is gone, so handlers can stop
                // using the proxy or reconnect.
                this.Disconnected(this, EventArgs.Empty);
            }
        }
    }
}
