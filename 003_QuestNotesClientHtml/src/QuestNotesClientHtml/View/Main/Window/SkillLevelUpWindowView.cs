/*
 * Lets the player pick a level-up option for one character skill and send it. The caller must call
 * SetCharacterSkill before the window loads: that method builds the view model and its option
 * list, and Loading only binds that model. OK refuses while ActualLevel is not zero and logs a
 * message instead. Otherwise it sends the option at the select's index and closes.
 * SkillLevelUpWindowViewModel adds the bindable option list and index to the shared level-up view
 * model.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel;
using System;
namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// スキルレベルアップウインドウビュー
    /// </summary>
    public class SkillLevelUpWindowView : WindowViewBase
    {
        #region プロパティ

        /// <summary>
        /// ビューモデル
        /// </summary>
        private SkillLevelUpWindowViewModel _viewModel;

        /// <summary>
        /// Only finds controls and wires events; no view model exists until SetCharacterSkill runs.
        /// </summary>
        public SkillLevelUpWindowView()
        {
            this.InitializeComponent();

            this.buttonOK.Clicked += buttonOK_Clicked;
            this.buttonCancel.Clicked += buttonCancel_Clicked;
            this.Loading += this.SkillLevelUpWindowView_Loading;
        }

        /// <summary>
        /// キャラクタースキルを設定する
        /// </summary>
        /// <param name="characterSkill"></param>
        public void SetCharacterSkill(CharacterSkill characterSkill)
        {
            // A new view model is made on each call, so calling again for another skill replaces
            // the options instead of adding to them.
            this._viewModel = new SkillLevelUpWindowViewModel();
            this._viewModel.CharacterSkill = characterSkill;

            // The options come from SkillLevelUpData.GetLevelUpDatas for this skill and are held
            // in an observable collection for binding.
            this._viewModel.SkillLevelUpDatas = SkillLevelUpData.GetLevelUpDatas(characterSkill).ToObservableCollection();
        }

        /// <summary>
        /// ロード時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SkillLevelUpWindowView_Loading(object sender, EventArgs e)
        {
            // Binds whatever SetCharacterSkill built; if it was never called, _viewModel is still
            // null here.
            this.DataContext = this._viewModel;
            this.Window.Title = "SkillLevelup";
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
            // A non-zero ActualLevel blocks the change: the message goes to the main log view and
            // the window stays open.
            if (UserDataManager.Character.ActualLevel != 0)
            {
                string message = "レベルシンク中はスキルレベルを変更できません。";
                UserDataManager.MainView.LogView.AddMessage(message);
                return;
            }

            int selectedIndex = this.levelUpSelect.SelectedIndex;
            // The select's index is used directly as a list index, so its options must line up
            // one-to-one with SkillLevelUpDatas; index 1 picks the second entry.
            var selectedData = this._viewModel.SkillLevelUpDatas[selectedIndex];

            this._viewModel.SendLevelUpMessage(selectedData);

            this.Window.Close();
        }

        /// <summary>
        /// ウィンドウ表示時の横幅
        /// </summary>
        public override double WindowWidth
        {
            get
            {
                return 400;
            }
        }

        #endregion

        #region コントロール

        private HtmlElement container;
        private Select levelUpSelect;
        private HtmlElement divButtonOK;
        private HtmlElement buttonOK;
        private HtmlElement buttonCancel;

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.levelUpSelect = this.FindElement<Select>("levelUpSelect");
            this.divButtonOK = this.FindElement("divButtonOK");
            this.buttonOK = this.FindElement("buttonOK");
            this.buttonCancel = this.FindElement("buttonCancel");
        }

        #endregion
    }

    /// <summary>
    /// スキルレベルアップウインドウビューモデル
    /// </summary>
    public class SkillLevelUpWindowViewModel : SkillLevelUpViewModel
    {
        #region プロパティ

        /// <summary>
        /// スキルレベルアップデータ群
        /// </summary>
        [Bindable]
        public System.Collections.ObjectModel.ObservableCollection<SkillLevelUpData> SkillLevelUpDatas { get; set; }

        /// <summary>
        /// 選択中のインデックス
        /// </summary>
        [Bindable]
        public int SelectedIndex { get; set; }
        #endregion
    }
}
