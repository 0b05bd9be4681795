/*
 * Adapts a SignalRClientView to SignalRHubProxyBase. Both Invoke overloads forward the method and
 * arguments to the view's InvokeClient, and received messages feed OnRecieveMessage. Both
 * Disconnected and Error report OnDisconnected, and Dispose disposes the view.
 */
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Model.Service;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View
{
    public class SignalRClientViewProxy : SignalRHubProxyBase
    {
        private SignalRClientView _view;

        public SignalRClientViewProxy(SignalRClientView view) {
            _view = view;
            _view.ReceivedMessage += (s, e) => OnRecieveMessage(e.Value);
            _view.Disconnected += (s, e) => OnDisconnected();
            _view.Error += (s, e) => OnDisconnected();
        }

        public override Task Invoke(string method, params object[] args) {
            return _view.InvokeClient(method, args);
        }

        public override Task<T> Invoke<T>(string method, params object[] args) {
            return _view.InvokeClient<T>(method, args);
        }

        public override void Dispose() {
            _view.Dispose();
        }
    }
}
