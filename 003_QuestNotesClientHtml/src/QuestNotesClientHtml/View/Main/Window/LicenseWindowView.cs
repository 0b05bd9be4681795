/*
 * Edits the player character's license permissions for broadcast, fanfiction and reprint, plus a
 * message, and saves them as a new LicenseData. On Loading it shows the license tutorial, turns
 * the stored permissions into booleans on a fresh LicenseViewModel and binds it. The own-work
 * checkbox gates the fanfiction and reprint toggles. OK rebuilds the license from the view model
 * and the checkbox, passes it to UpdateLicense and closes, while Cancel closes without saving.
 */
using System;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// ライセンス編集ダイアログビュー
    /// </summary>
    public class LicenseWindowView : WindowViewBase
    {
        #region プロパティ

        /// <summary>
        /// ライセンス編集ダイアログビュー
        /// </summary>
        public LicenseWindowView()
        {
            this.InitializeComponent();
            this.buttonCancel.Clicked += ButtonCancel_Clicked;
            this.buttonOK.Clicked += this.ButtonOK_Clicked;
            this.checkBoxOwn.Checked += this.CheckBoxOwn_Checked;
            this.Loading += LicenseWindowView_Loading;
        }

        /// <summary>
        /// チェックボックスチェック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxOwn_Checked(object sender, HtmlElementEventArgs e)
        {
            // The two gated toggles follow the checkbox. Unchecking it disables fanfiction and
            // reprint, and broadcast stays editable either way.
            bool isChecked = this.checkBoxOwn.IsChecked;
            this.selectFanfiction.IsEnabled = isChecked;
            this.selectReprint.IsEnabled = isChecked;
        }

        /// <summary>
        /// ロード処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LicenseWindowView_Loading(object sender, EventArgs e)
        {
            TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.License);
            this.Title = "License";
            LicenseViewModel viewModel = new LicenseViewModel();
            // A character with no stored license falls back to an empty LicenseData, so the reads
            // below run against an empty object rather than null.
            var license = UserDataManager.Character.CharacterBase.PlayerCharacter.LicenseData ?? new LicenseData();
            // Each flag is true only when the stored permission equals Ok; any other permission
            // value shows as off.
            viewModel.ReprintEnabled = license.GetLicensePermission(QuestNotesCommon.Enums.LicenseType.Reprint) == QuestNotesCommon.Enums.LicensePermissionType.Ok;
            viewModel.FanfictionEnabled = license.GetLicensePermission(QuestNotesCommon.Enums.LicenseType.Fanfiction) == QuestNotesCommon.Enums.LicensePermissionType.Ok;
            viewModel.BroadcastEnabled = license.GetLicensePermission(QuestNotesCommon.Enums.LicenseType.Broadcast) == QuestNotesCommon.Enums.LicensePermissionType.Ok;
            viewModel.Message = license.Message;

            // When either gated permission is on, the box is checked so those toggles stay
            // editable; otherwise both are disabled to match an unchecked box.
            if (viewModel.FanfictionEnabled || viewModel.ReprintEnabled)
            {
                this.checkBoxOwn.IsChecked = true;
            }
            else
            {
                this.selectFanfiction.IsEnabled = false;
                this.selectReprint.IsEnabled = false;
            }

            // Bound last, after every flag and the message have been filled in.
            this.DataContext = viewModel;
        }

        /// <summary>
        /// OKボタンクリック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            LicenseViewModel viewModel = this.DataContext as LicenseViewModel;
            // Built from scratch, so a permission is saved only by adding its pair here; any type
            // that is left out is simply absent from the new license.
            LicenseData licenseData = new LicenseData();

            if (viewModel.BroadcastEnabled)
            {
                licenseData.LicensePairs.Add(new LicensePair() { Type = QuestNotesCommon.Enums.LicenseType.Broadcast, Permission = QuestNotesCommon.Enums.LicensePermissionType.Ok });
            }

            // Fanfiction and reprint also need the checkbox. For example, with Broadcast and
            // Fanfiction on but the box unchecked, only the Broadcast pair is saved.
            if (viewModel.FanfictionEnabled && this.checkBoxOwn.IsChecked)
            {
                licenseData.LicensePairs.Add(new LicensePair() { Type = QuestNotesCommon.Enums.LicenseType.Fanfiction, Permission = QuestNotesCommon.Enums.LicensePermissionType.Ok });
            }

            if (viewModel.ReprintEnabled && this.checkBoxOwn.IsChecked)
            {
                licenseData.LicensePairs.Add(new LicensePair() { Type = QuestNotesCommon.Enums.LicenseType.Reprint, Permission = QuestNotesCommon.Enums.LicensePermissionType.Ok });
            }

            licenseData.Message = viewModel.Message;

            // The stored license changes only through this call; Cancel never reaches it.
            UserDataManager.Character.CharacterBase.UpdateLicense(licenseData);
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
                return 700;
            }
        }

        #endregion

        #region コントロール

        private HtmlElement container;
        private ToggleSwitch selectBroadcast;
        private CheckBox checkBoxOwn;
        private ToggleSwitch selectFanfiction;
        private ToggleSwitch selectReprint;
        private TextBox textAnnotation;
        private HtmlElement divButtonOK;
        private HtmlElement buttonOK;
        private HtmlElement buttonCancel;

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.selectBroadcast = this.FindElement<ToggleSwitch>("selectBroadcast");
            this.checkBoxOwn = this.FindElement<CheckBox>("checkBoxOwn");
            this.selectFanfiction = this.FindElement<ToggleSwitch>("selectFanfiction");
            this.selectReprint = this.FindElement<ToggleSwitch>("selectReprint");
            this.textAnnotation = this.FindElement<TextBox>("textAnnotation");
            this.divButtonOK = this.FindElement("divButtonOK");
            this.buttonOK = this.FindElement("buttonOK");
            this.buttonCancel = this.FindElement("buttonCancel");
        }

        #endregion
    }
}
