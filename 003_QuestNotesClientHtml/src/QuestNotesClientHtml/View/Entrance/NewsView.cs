/*
 * A popup that, once loaded, downloads an RSS feed and shows up to five entries in its content
 * element. If the download fails or yields nothing, it shows a failure message instead. The
 * loading indicator is hidden in either case, and the OK button closes the popup. Its size is
 * fixed at construction as a fraction of the screen.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using System;
using System.Linq;
using System.Text;
using PhoneGapSharpCore.Utility;

namespace QuestNotesClientHtml.View.Entrance
{
    /// <summary>
    /// エントリーページのニュース表示を表すコントロール。
    /// </summary>
    public class NewsView : PopupView
    {
        /// <summary>
        /// コンテナ。
        /// </summary>
        HtmlElement container;
        /// <summary>
        /// ローディング用コントロール。
        /// </summary>
        LoadingView loadingView;
        /// <summary>
        /// 本文。
        /// </summary>
        HtmlElement content;
        /// <summary>
        /// OKボタン。
        /// </summary>
        HtmlElement buttonOK;

        /// <summary>
        /// <see cref="NewsView"/> の新しいインスタンスを初期化します。
        /// </summary>
        public NewsView()
        {
            InitializeComponent();

            // Button Element の機能を設定する。
            buttonOK.Clicked += buttonOK_Clicked;

            // The size is relative to the screen, so a 1280x720 screen gives a 640x504 popup.
            Width = Screen.Width * 0.5;
            Height = Screen.Height * 0.7;
            Title = "News";

            Loaded += NewsView_Loaded;
        }

        void NewsView_Loaded(object sender, EventArgs e)
        {
            var url = "https://www.game-site.example/Rss/history.ashx";
            // The continuation runs on the dispatcher so that it can touch the elements. The
            // loading view is hidden before the result is checked, so it disappears on both
            // failure and success.
            new RssClient().DownloadTaskAsync(url).ContinueWithOnDispatcher(p => {
                loadingView.Visibility = Visibility.Hidden;
                // Because || short-circuits, Result is read only when the task has no exception.
                if (p.Exception != null || p.Result == null)
                {
                    content.Html = "読み込みに失敗しました。";
                    return;
                }

                var sb = new StringBuilder();
                // Take(5) keeps at most five entries. An empty feed leaves the content empty
                // rather than showing the failure text.
                var list = p.Result.Take(5);
                foreach (var feed in list)
                {
                    sb.AppendLine(feed.PublishedDate);
                    sb.AppendLine(feed.Title);
                    sb.AppendLine(feed.Summary);
                }

                // Each entry adds three lines: date, title and summary. The joined text passes
                // through HtmlUtility.ReplaceNewLineEncoded before it becomes the content's HTML.
                var html = HtmlUtility.ReplaceNewLineEncoded(sb.ToString());
                content.Html = html;
            });
        }

        void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(true);
        }

        /// <summary>
        /// コントロールのコンポーネントを初期化します。
        /// </summary>
        /// <remarks>
        /// このメソッドの内容は変更しないでください。
        /// </remarks>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.loadingView = this.FindControl<LoadingView>("loadingView");
            this.content = this.FindElement("content");
            this.buttonOK = this.FindElement("buttonOK");
        }
    }
}
