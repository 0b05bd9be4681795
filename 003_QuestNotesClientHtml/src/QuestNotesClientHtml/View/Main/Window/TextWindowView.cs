/*
 * Shows a block of text as HTML in a window with a single OK button that closes it. The caller
 * sets Text before the view loads. Loaded encodes the line breaks with HtmlUtility and passes the
 * result to the page's setHtml script function.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using System;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// テキスト表示ウィンドウビュー
    /// </summary>
    public class TextWindowView : WindowViewBase
    {
        #region プロパティ

        /// <summary>
        /// 表示するテキスト
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// テキスト表示ウィンドウビュー
        /// </summary>
        public TextWindowView()
        {
            this.InitializeComponent();
            this.Loaded += this.TextWindowView_Loaded;
            this.buttonOk.Clicked += this.buttonOk_Clicked;
        }

        /// <summary>
        /// OKボタンをクリックした時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void buttonOk_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Window.Close();
        }

        /// <summary>
        /// ロード時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextWindowView_Loaded(object sender, EventArgs e)
        {
            // Text is read only once, here, so changing it after load does not update the window.
            string formattedSource = HtmlUtility.ReplaceNewLineEncoded(this.Text);
            this.Invoke("setHtml", formattedSource);
        }

        /// <summary>
        /// ウィンドウ表示時の横幅
        /// </summary>
        public override double WindowWidth
        {
            get
            {
                return 600;
            }
        }

        #endregion

        #region コントロール

        private HtmlElement container;
        private HtmlElement buttonOk;

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.buttonOk = this.FindElement("buttonOk");
        }

        #endregion
    }
}
