using System.Net;
using System.Reflection;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Utility;

namespace QuestNotesAndroid
{
    /// <summary>
    /// アプリの起動。ホスト(WebView)を受け取り、フレームワークを設定して画面を読み込む。
    /// </summary>
    public static class App
    {
        private static object _contextLocker = new object();

        /// <summary>
        /// 起動する。以降、Web側からの呼び出しは BindManager.Instance.Call に渡す
        /// </summary>
        public static void Start(IWebView webView)
        {
            BindManager.Instance.WebView = webView;
            TaskContext.RunOnContext = action =>
            {
                lock (_contextLocker)
                {
                    action();
                }
            };
            HtmlUtility.EncodeFunc = WebUtility.HtmlEncode;
            HtmlUtility.DecodeFunc = WebUtility.HtmlDecode;
            BindManager.Instance.Load(new[] { Assembly.Load(new AssemblyName("QuestNotesClientHtml")) });
        }

        /// <summary>
        /// ページの読み込みが終わった時(IWebView.OnLoaded)。スクリプトとスタイルを読み込む
        /// </summary>
        public static void OnPageLoaded()
        {
            BindManager.Instance.WebView.RootControl.LoadAsset();
        }
    }
}
