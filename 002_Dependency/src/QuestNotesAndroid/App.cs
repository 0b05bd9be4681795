/*
 * Sets up the framework and app services at Android startup and chains the first screen to page
 * events. Start stores the web view and runs context work behind one lock. It then installs HTML
 * encoding, the serializer, the dependency context and the UserDataManager services, and loads the
 * client assembly into BindManager. Later, OnPageLoaded asks the root control to load its assets,
 * and the Loaded handler attached in Start shows the login view.
 */
using System.Net;
using System.Reflection;
using Android.Content.Res;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Utility;
using QuestNotesAndroid.Dependency;
using QuestNotesClientHtml.Manager;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Client;
using QuestNotesCommon.Utility;
using UserDataManager = QuestNotesCommon.Manager.UserDataManager;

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
                // Every action passed to RunOnContext runs under _contextLocker, so such actions
                // never overlap, but each runs on the caller's thread.
                lock (_contextLocker)
                {
                    action();
                }
            };
            HtmlUtility.EncodeFunc = WebUtility.HtmlEncode;
            HtmlUtility.DecodeFunc = WebUtility.HtmlDecode;

            var clientAssembly = Assembly.Load(new AssemblyName("QuestNotesClientHtml"));
            SerializeUtility.Serializer = new DefaultSerializer();
            DependencyUtility.Current = new AndroidDependencyContext();
            UserDataManager.AsyncContext = new HtmlAsyncContext();
            UserDataManager.StorageManager = new StorageManager();
            UserDataManager.LocalDatabaseManager = new LocalDatabaseManager();
            UserDataManager.SoundManager = new SoundManager(global::Android.App.Application.Context.Assets);
            // Must come after the StorageManager assignment, since LoadConfigData reads through
            // it.
            UserDataManager.ConfigData = LoadConfigData();
            UserDataManager.ActionManager = new ActionManager();
            UserDataManager.EventManager = new EventManager();
            ConsumerContainer.Initialize(new[] { typeof(UserDataManager).Assembly, clientAssembly });

            BindManager.Instance.Load(new[] { clientAssembly });
            // アセットを読み込んだら(OnAssetLoaded)ログイン画面を表示する
            webView.RootControl.Loaded += (s, e) => AppStateUtility.ReturnToLoginView();
        }

        /// <summary>
        /// 保存したコンフィグ(ConfigDataBase.Save)を読み込む
        /// </summary>
        private static ConfigDataBase LoadConfigData()
        {
            var config = new ConfigDataBase();
            // Starts from a new ConfigDataBase and copies the saved data into it with SetData.
            config.SetData(UserDataManager.StorageManager.Load(ConfigDataBase.ConfigDataStorageKey).Deserialize<ConfigDataBase>());
            return config;
        }

        /// <summary>
        /// ページの読み込みが終わった時(IWebView.OnLoaded)。スクリプトとスタイルを読み込む
        /// </summary>
        public static void OnPageLoaded()
        {
            // Needs Start to have run first, because it reads the web view stored there.
            BindManager.Instance.WebView.RootControl.LoadAsset();
        }
    }
}
