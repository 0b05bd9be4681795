/*
 * Lets the user report another user by choosing a reason and writing text, then sends the report
 * through a ReportViewModel. The view model is created and bound in the constructor and exposed as
 * ViewModel. OK copies the selected reason index and the text into the view model, calls Send and
 * closes straight away. Cancel only closes.
 */
using System;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// ユーザー通報ダイアログビュー
    /// </summary>
    public class ReportWindowView : WindowViewBase
    {
        #region プロパティ

        /// <summary>
        /// ビューモデル情報
        /// </summary>
        public QuestNotesCommon.ViewModel.ReportViewModel ViewModel { get; set; }

        /// <summary>
        /// ユーザー通報ダイアログビュー
        /// </summary>
        public ReportWindowView()
        {
            this.InitializeComponent();
            this.buttonCancel.Clicked += ButtonCancel_Clicked;
            this.buttonOK.Clicked += this.ButtonOK_Clicked;
            this.textAreaReport.KeyUp += this.TextAreaReport_KeyUp;
            // Created here rather than on Loading, so the bound model exists for the window's
            // whole lifetime.
            this.ViewModel = new QuestNotesCommon.ViewModel.ReportViewModel();
            this.DataContext = this.ViewModel;
            this.Loading += ReportWindowView_Loading;
        }

        /// <summary>
        /// テキストエリアのEnterキーを離したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TextAreaReport_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter takes focus away from the text area; it does not send the report.
            if (e.KeyCode == KeyCode.Enter)
            {
                this.textAreaReport.Blur();
            }
        }

        /// <summary>
        /// ロード時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportWindowView_Loading(object sender, EventArgs e)
        {
            this.Window.Title = "Report";
        }

        /// <summary>
        /// OKボタンクリック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The reason comes from the list position rather than an option value. Index 2 becomes
            // the UserReportReason that ToEnum converts from 2, so the order of the select's
            // options decides the reason.
            int selectedType = this.selectType.SelectedIndex;
            this.ViewModel.ReportReason = selectedType.ToEnum<UserReportReason>();
            this.ViewModel.Text = this.textAreaReport.Value;
            this.ViewModel.Send();
            // The window closes right after Send is called, without checking any outcome.
            this.Window.Close();
        }

        /// <summary>
        /// キャンセルボタンクリック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Window.Close();
        }

        /// <summary>
        /// ウィンドウ表示時の横幅
        /// </summary>
        public override double WindowWidth
        {
            get
            {
                // Computed on each read, but WindowView<T> reads it only once, at construction. On
                // a 1280-wide screen the window gets 512.
                return Screen.Width * 0.4;
            }
        }

        #endregion

        #region コントロール

        private HtmlElement container;
        private Select selectType;
        private TextBox textAreaReport;
        private HtmlElement divButtonOK;
        private HtmlElement buttonOK;
        private HtmlElement buttonCancel;

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.selectType = this.FindElement<Select>("selectType");
            this.textAreaReport = this.FindElement<TextBox>("textAreaReport");
            this.divButtonOK = this.FindElement("divButtonOK");
            this.buttonOK = this.FindElement("buttonOK");
            this.buttonCancel = this.FindElement("buttonCancel");
        }

        #endregion
    }
}
