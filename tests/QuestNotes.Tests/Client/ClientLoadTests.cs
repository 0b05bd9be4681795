/*
 * Loads the client assembly's script-callable methods into BindManager on a RecordingWebView, adds
 * a Popup, and calls its OnOpened by id as the page would, expecting Opened to fire once with no
 * exceptions recorded.
 */
using PhoneGapSharpCore;
using QuestNotes.Tests.Framework;
using QuestNotesClientHtml.View;
using Xunit;

namespace QuestNotes.Tests.Client
{
    [Collection("Framework")]
    public class ClientLoadTests
    {
        [Fact]
        public void TheClientsScriptCallableMethodsLoadAndPageCallsReachThem()
        {
            var webView = new RecordingWebView();
            BindManager.Instance.WebView = webView;
            BindManager.Instance.Load(new[] { typeof(Popup).Assembly });

            var popup = new Popup();
            var opened = 0;
            popup.Opened += (s, e) => opened++;
            BindManager.Instance.Add(popup);
            BindManager.Instance.Call(popup.Id + ".OnOpened").Wait();

            Assert.Equal(1, opened);
            Assert.Empty(webView.Exceptions);
        }
    }
}
