/*
 * Shows a waiting window during long-running work, with an optional cancel button.
 * CancelButtonVisibility shows or hides the button's container. Pressing cancel raises Canceled
 * for the caller and then hides the window instead of closing it.
 */
using PhoneGapSharpCore.Document;
using System;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// 長時間処理中ウィンドウビュー
    /// </summary>
    public class WaitingWindowView : WindowViewBase
    {
        #region プロパティ

        /// <summary>
        /// キャンセルボタンの表示不表示
        /// </summary>
        public Visibility CancelButtonVisibility
        {
            get
            {
                // Reads and writes divbutton, so it works only once InitializeComponent in the
                // constructor has found that element.
                return this.divbutton.Visibility;
            }
            set
            {
                this.divbutton.Visibility = value;
            }
        }

        /// <summary>
        /// 処理がキャンセルされたイベント
        /// </summary>
        public event EventHandler Canceled;

        /// <summary>
        /// 処理がキャンセルされたイベント
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected virtual void OnCanceled(EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot lead to invoking null.
            var handler = this.Canceled;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// 長時間処理中ウィンドウビュー
        /// </summary>
        public WaitingWindowView()
        {
            this.InitializeComponent();
            this.buttonCancel.Clicked += buttonCancel_Clicked;
            this.Loading += WaitingWindowView_Loading;
        }

        /// <summary>
        /// ロード完了時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WaitingWindowView_Loading(object sender, EventArgs e)
        {
            this.Title = "Waiting";
        }

        /// <summary>
        /// キャンセルボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Canceled is raised before the window is hidden, so handlers run while it is still
            // visible. Setting Visibility rather than calling Close leaves the window in its
            // parent.
            this.OnCanceled(e);
            this.Window.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// ウィンドウ表示時の横幅
        /// </summary>
        public override double WindowWidth
        {
            get
            {
                return 500;
            }
        }

        #endregion

        #region コントロール

        private HtmlElement container;
        private HtmlElement divbutton;
        private HtmlElement buttonCancel;

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.divbutton = this.FindElement("divbutton");
            this.buttonCancel = this.FindElement("buttonCancel");
        }

        #endregion
    }
}
