/*
 * Opens the SignalR connection by mounting a new SignalRClientView in the root control, first
 * removing any previous view held in the static CurrentClientView. When the view loads, it becomes
 * current and installs a SignalRClientViewProxy as the shared Proxy. It then opens the service
 * URL, and the returned task is tied to that open through PassThrough. Messages go to
 * OnReceiveMessage. A disconnect of the current view disposes the proxy, shows an error notice on
 * the dispatcher, then returns to the login view.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.View;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View
{
    public class ScriptSignalRClient : SignalRClientBase
    {
        #region Field
        public static SignalRClientView CurrentClientView { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public ScriptSignalRClient()
        {
        }
        #endregion

        public override Task Open()
        {
            if (CurrentClientView != null) {
                BindManager.Instance.WebView.RootControl.Remove(CurrentClientView);
                CurrentClientView = null;
            }

            var taskSource = new TaskCompletionSource<bool>();
            var view = new SignalRClientView();
            view.ReceivedMessage += (s, e) => OnReceiveMessage(e.Value);
            view.Disconnected += (s, e) => {
                // Disconnects from a view already replaced are ignored, so only the live
                // connection starts the error flow.
                if (CurrentClientView != view)
                    return;
                OnDisconnected();
            };
            view.Loaded += (s, e) => {
                // After the first Loaded this view is current, so a later Loaded does not reopen
                // it.
                if (CurrentClientView != view) {
                    CurrentClientView = view;
                    SignalRClientBase.Proxy = new SignalRClientViewProxy(view);
                    view.Open(GetServiceUrl())
                        .PassThrough(taskSource);
                }
            };
            BindManager.Instance.WebView.RootControl.Add(view);
            return taskSource.Task;
        }

        private void OnDisconnected() {
            CloseConnection();

            UserDataManager.AsyncContext.DispatcherBeginInvoke(() => {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("通信エラーが発生しました。タイトルに戻ります。")
                    .ContinueWithIfOnDispatcher(p => {
                        AppStateUtility.ReturnToLoginView();
                    });
            });
        }

        public override void CloseConnection() {
            if(Proxy != null)
                Proxy.Dispose();
        }
    }
}
