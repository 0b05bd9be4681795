/*
 * Hidden view that bridges C# to a SignalR connection on the page. Outgoing calls (open, invoke
 * and close) go through Invoke on the page script. Script callbacks marked ScriptCallable come
 * back as the ReceivedMessage, Disconnected and Error events. Open and both InvokeClient overloads
 * return the tasks of those script calls.
 */
using System;
using PhoneGapSharpCore;
using QuestNotesCommon.Extend;
using PhoneGapSharpCore.Document;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View
{
    /// <summary>
    /// WebページのSignalR接続を扱う(画面に表示しない)ビューです。
    /// </summary>
    public class SignalRClientView : HtmlControlBase
    {
        private HtmlElement container;

        public SignalRClientView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ハブからメッセージを受け取ったときに発生します。
        /// </summary>
        public event EventHandler<EventArgs<string>> ReceivedMessage;

        [ScriptCallable(typeof(ScriptCaller<SignalRClientView, string>))]
        public void OnReceivedMessage(string message) {
            if (ReceivedMessage != null)
                ReceivedMessage(this, new EventArgs<string>(message));
        }

        /// <summary>
        /// 接続が切れたときに発生します。
        /// </summary>
        public event EventHandler<EventArgs> Disconnected;

        [ScriptCallable(typeof(ScriptCaller<SignalRClientView>))]
        public void OnDisconnected() {
            if (Disconnected != null)
                Disconnected(this, new EventArgs());
        }

        /// <summary>
        /// 接続でエラーが起きたときに発生します。
        /// </summary>
        public event EventHandler<EventArgs<string>> Error;

        [ScriptCallable(typeof(ScriptCaller<SignalRClientView, string>))]
        public void OnError(string message) {
            if (Error != null)
                Error(this, new EventArgs<string>(message));
        }

        /// <summary>
        /// ハブに接続します。
        /// </summary>
        /// <param name="url">サービスのURL</param>
        /// <returns>接続が終わった時に完了するタスク</returns>
        public Task Open(string url) {
            return Invoke<string>("open", url);
        }

        /// <summary>
        /// 結果を返さないハブのメソッドを呼び出します。
        /// </summary>
        public Task InvokeClient(string method, object[] args) {
            // The non-generic form still asks the script for a string result but exposes only a
            // plain Task, so callers can await completion.
            return Invoke<string>("invoke", method, args);
        }

        /// <summary>
        /// 結果を返すハブのメソッドを呼び出します。
        /// </summary>
        public Task<T> InvokeClient<T>(string method, object[] args) {
            return Invoke<T>("invoke", method, args);
        }

        /// <summary>
        /// 接続を閉じ、ビューを取り除きます。
        /// 以降の切断の通知は受け取りません。
        /// </summary>
        public void Dispose() {
            // close is sent only when the view is loaded, and the view is removed from its parent
            // only if it has one. Each step is skipped independently when it does not apply.
            if (IsLoaded)
                Invoke("close");
            if (Parent != null)
                Parent.Remove(this);
        }

        private void InitializeComponent()
        {
            container = this.FindElement("container");
        }
    }
}
