/*
 * Collects a feedback report through a FeedbackViewModel and closes only when the view model
 * reports a successful send. The constructor finds the controls, wires the title key handler and
 * both buttons, and binds a fresh view model as DataContext so the inputs are bound from the
 * start. Loading only sets the title. OK calls Send and keeps the window open on false, while
 * Cancel closes without sending.
 */
using System;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Utility;
using QuestNotesClientHtml.View.Common;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// フィードバックダイアログビュー
    /// </summary>
    public class FeedbackWindowView : WindowViewBase
    {
        #region プロパティ

        /// <summary>
        /// ビューモデルデータ
        /// </summary>
        QuestNotesCommon.ViewModel.FeedbackViewModel _viewModel;

        /// <summary>
        /// フィードバックダイアログビュー
        /// </summary>
        public FeedbackWindowView()
        {
            // Controls must be found before any handler is attached, since the fields are null
            // until then.
            this.InitializeComponent();
            this.inputTitle.KeyUp += this.InputTitle_KeyUp;
            this.buttonOK.Clicked += this.buttonOK_Clicked;
            this.buttonCancel.Clicked += this.buttonCancel_Clicked;
            this.Loading += FeedbackWindowView_Loading;
            this._viewModel = new QuestNotesCommon.ViewModel.FeedbackViewModel();
            this.DataContext = this._viewModel;
        }

        /// <summary>
        /// タイトルのEnterキー離し時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void InputTitle_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter only takes focus away from the title; it does not press OK.
            if (e.KeyCode == KeyCode.Enter)
            {
                this.inputTitle.Blur();
            }
        }

        /// <summary>
        /// ロード時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FeedbackWindowView_Loading(object sender, EventArgs e)
        {
            this.Title = "不具合報告";
        }

        /// <summary>
        /// キャンセルボタンクリック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Window.Close();
        }

        /// <summary>
        /// OKボタンクリック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Send's boolean decides the outcome: on false nothing is closed or cleared, so the
            // user can correct the input and press OK again.
            bool result = this._viewModel.Send();

            if (result)
            {
                this.Window.Close();
            }
        }

        /// <summary>
        /// 横幅
        /// </summary>
        public override double WindowWidth
        {
            get
            {
                // Copied once by WindowView<T> when the window is constructed and applied to the
                // frame in its Loading handler.
                return 600;
            }
        }

        #endregion

        #region コントロール

        private HtmlElement container;
        private TextBox inputTitle;
        private TextBox textAreaContent;
        private HtmlElement divButtonOK;
        private HtmlElement buttonOK;
        private HtmlElement buttonCancel;

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.inputTitle = this.FindElement<TextBox>("inputTitle");
            this.textAreaContent = this.FindElement<TextBox>("textAreaContent");
            this.divButtonOK = this.FindElement("divButtonOK");
            this.buttonOK = this.FindElement("buttonOK");
            this.buttonCancel = this.FindElement("buttonCancel");
        }

        #endregion
    }
}
