/*
 * Hosts a DialogView inside a window and turns the dialog's close into the window's close. The
 * constructor finds the dialog control and subscribes to its DialogClosed event. The handler
 * stores the dialog's nullable result in DialogResult and then closes the window, so callers read
 * DialogResult once the window has gone.
 */
using System;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Manager;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// ダイアログ入りウィンドウビュー
    /// </summary>
    public class DialogWindowView : WindowViewBase
    {
        #region プロパティ

        /// <summary>
        /// ダイアログの結果
        /// </summary>
        public bool? DialogResult { get; set; }

        /// <summary>
        /// ダイアログ
        /// </summary>
        public DialogView DialogView
        {
            get
            {
                return this.dialogView;
            }
        }

        /// <summary>
        /// ダイアログ入りウィンドウビュー
        /// </summary>
        public DialogWindowView()
        {
            this.InitializeComponent();
            // Must come after InitializeComponent, because dialogView stays null until FindControl
            // has run.
            this.dialogView.DialogClosed += this.dialogView_DialogClosed;
        }

        /// <summary>
        /// ダイアログが閉じられた時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dialogView_DialogClosed(object sender, QuestNotesCommon.Extend.EventArgs<bool?> e)
        {
            // Stored before Close, so anything that reacts to the close already sees true, false
            // or null.
            this.DialogResult = e.Value;
            this.Window.Close();
        }

        /// <summary>
        /// 横幅をパーセントで指定するか
        /// </summary>
        public override bool IsPercentWidth
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 横幅
        /// </summary>
        public override double WindowWidth
        {
            get
            {
                // Read together with IsPercentWidth true: WindowView<T> copies 0.7 at construction
                // and applies it as divWindow.WidthRate instead of a fixed Width.
                return 0.7;
            }
        }

        #endregion

        #region コントロール

        private HtmlElement container;
        private DialogView dialogView;

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.dialogView = this.FindControl<DialogView>("dialogView");
        }

        #endregion
    }
}
