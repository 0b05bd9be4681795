/*
 * Answers device questions for the Android app. It reports the HtmlApp device type and the
 * assembly version, and passes resource paths through unchanged. It navigates the web view for
 * links and the store page, and asks page script for a file path when a file must be picked.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesClientHtml;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;

namespace QuestNotesAndroid.Dependency
{
    /// <summary>
    /// 端末(Androidアプリ)のコンテキストです。
    /// 端末にしか分からないこと(端末の種類、バージョン、リソースのパス、HTTP通信、ページを開く、ファイル選択)を実装します。
    /// </summary>
    public class AndroidDependencyContext : HtmlDependencyContext
    {
        /// <summary>
        /// ストアのアプリのページ
        /// </summary>
        private const string StoreUrl = "market://details?id=";

        public override Devices GetDeviceType()
        {
            return Devices.HtmlApp;
        }

        public override Version GetVersion()
        {
            return typeof(AndroidDependencyContext).Assembly.GetName().Version;
        }

        /// <summary>
        /// アプリに同梱したリソースのパス(ページからの相対パス)
        /// </summary>
        public override string GetResourcePath(string path)
        {
            return path;
        }

        public override IWebClient CreateWebClient()
        {
            return new WebClient();
        }

        /// <summary>
        /// 端末のファイル選択をページに頼み、選ばれたファイルを開きます。
        /// </summary>
        /// <returns>選ばれたファイル、選ばなかった場合はnull</returns>
        public override Task<Stream> SelectFile(ResourceType type)
        {
            // A null or empty path from the script means nothing was chosen and gives a null
            // stream. Otherwise the file is opened for reading, and the caller owns and disposes
            // the stream.
            return BindManager.Instance.ScriptInvoker.Invoke<string>("PhoneGapSharp.selectFile", type.ToString())
                .ContinueWith(p => string.IsNullOrEmpty(p.Result) ? null : (Stream)File.OpenRead(p.Result));
        }

        public override void OpenWebPage(string url)
        {
            BindManager.Instance.WebView.Navigate(url);
        }

        public override void OpenVersionUpPage()
        {
            // The store address is the StoreUrl prefix followed by this assembly's simple name.
            BindManager.Instance.WebView.Navigate(StoreUrl + typeof(AndroidDependencyContext).Assembly.GetName().Name);
        }
    }
}
