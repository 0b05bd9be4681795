/*
 * Asks the user to confirm a board move, either home or back to a quest point, with an optional
 * review sent first. The caller sets IsReturnToHome before the popup loads; Loaded passes it to
 * the view model and picks the matching tutorial and message. Checking the checkbox reveals a
 * ReviewView. OK validates and sends that review before calling Return, which performs the move
 * through the view model and closes with true, while Cancel closes with false.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;
using System;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// ボード移動確認ビュー
    /// </summary>
    public class ReturnConfirmView : PopupView
    {
        #region プロパティ

        /// <summary>
        /// ビューモデル
        /// </summary>
        private ReturnConfirmViewModel _viewModel;

        /// <summary>
        /// ホームに戻るかどうか
        /// </summary>
        public bool IsReturnToHome { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReturnConfirmView()
        {
            InitializeComponent();
            // The popup width is fixed at construction to 40% of the current screen width, for
            // example 512 on a 1280-wide screen.
            this.Width = Screen.Width * 0.4;
            this._viewModel = new ReturnConfirmViewModel();
            this.checkbox.Checked += this.checkbox_Checked;
            this.buttonOK.Clicked += this.buttonOK_Clicked;
            this.buttonCancel.Clicked += this.buttonCancel_Clicked;
            this.Loaded += this.ReturnConfirmView_Loaded;
            // Stays hidden until the checkbox is checked.
            this.reviewView.Visibility = Visibility.Hidden;
            this.Title = "ボード移動";
        }

        /// <summary>
        /// ロード時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReturnConfirmView_Loaded(object sender, EventArgs e)
        {
            // Copied here, so IsReturnToHome must be set before Loaded fires; later changes are
            // not passed on.
            this._viewModel.IsReturnToHome = this.IsReturnToHome;

            // Outside a quest the checkbox area is hidden, so the review option is offered only
            // during a quest.
            if (UserDataManager.IsInQuest() == false)
            {
                this.divCheckbox.Visibility = Visibility.Hidden;
            }

            if (this.IsReturnToHome)
            {
                TutorialUtility.ShowTutorial(TutorialType.Returnhome);
                divMessage.Text = this._viewModel.GetReturnHomText();
            }
            else
            {
                TutorialUtility.ShowTutorial(TutorialType.ReturnQuestPoint);
                divMessage.Text = this._viewModel.GetReturnQuetPointText();
            }
        }

        /// <summary>
        /// キャンセルボタンクリック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(false);
        }

        /// <summary>
        /// OKボタンクリック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            if (this.checkbox.IsChecked)
            {
                // With the box checked, the review must pass Validate. Otherwise a caution notice
                // is shown and the method returns without moving or closing.
                if (!this.reviewView.Validate())
                {
                    string message = "レビューを投稿する場合、おすすめ度と内容を記入してください。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Caution);
                    return;
                }

                // The move runs only in the continuation of SendReview, dispatched through
                // ContinueWithOnDispatcher, so it follows the review request.
                this.reviewView.SendReview().ContinueWithOnDispatcher(p =>
                    {
                        this.Return();
                    });
            }
            else
            {
                this.Return();
            }
        }

        /// <summary>
        /// ボード移動を行う
        /// </summary>
        private void Return()
        {
            // The move happens first, then the popup closes with true as its result; Cancel closes
            // with false.
            this._viewModel.Return();
            this.Close(true);
        }

        /// <summary>
        /// 感想表示チェックボックスチェック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkbox_Checked(object sender, HtmlElementEventArgs e)
        {
            if (this.checkbox.IsChecked)
            {
                TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.ReturnConfirmReview);
                this.reviewView.Visibility = Visibility.Visible;
                // The popup's size changes when the review appears or disappears, so it is
                // repositioned in both branches.
                this.Popup.Reposition();
            }
            else
            {
                this.reviewView.Visibility = Visibility.Hidden;
                this.Popup.Reposition();
            }
        }

        #endregion

        #region コントロール

        private HtmlElement container;
        private HtmlElement divMessage;
        private HtmlElement divCheckbox;
        private PhoneGapSharpCore.Document.Elements.CheckBox checkbox;
        private ReviewView reviewView;
        private HtmlElement divButtonOK;
        private HtmlElement buttonOK;
        private HtmlElement buttonCancel;

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.divMessage = this.FindElement("divMessage");
            this.divCheckbox = this.FindElement("divCheckbox");
            this.checkbox = this.FindElement<PhoneGapSharpCore.Document.Elements.CheckBox>("checkbox");
            this.reviewView = this.FindControl<ReviewView>("reviewView");
            this.divButtonOK = this.FindElement("divButtonOK");
            this.buttonOK = this.FindElement("buttonOK");
            this.buttonCancel = this.FindElement("buttonCancel");
        }

        #endregion
    }
}
