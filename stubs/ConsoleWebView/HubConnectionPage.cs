// Part of the console web view (stand-in for the phone's WebView): the page's hub connection of
// SignalRClientView (open / invoke / close), to be played against stubs/GameServer.
namespace ConsoleWebView
{
    public class HubConnectionPage
    {
        private readonly ConsoleWebView _webView;

        public HubConnectionPage(ConsoleWebView webView)
        {
            _webView = webView;
        }

        /// <summary>
        /// a script of SignalRClientView: method open(url), invoke(method, args) or close, and the task to answer (or null)
        /// </summary>
        public void Play(string controlId, string method, string[] args, string taskId)
        {
        }
    }
}
