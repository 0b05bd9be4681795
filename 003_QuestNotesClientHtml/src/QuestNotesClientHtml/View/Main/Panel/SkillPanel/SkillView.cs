/*
 * Skill panel: lists the character's skills through SkillActionViewModel and offers Detail and Use
 * on the selected skill. The list reloads on load, on a timing toggle change and on a DataContext
 * change. The view model's CanLevelUp flag is kept up to date from the quest state and the
 * character's CP. A CP property change on the player character triggers that refresh.
 */
using System;
using QuestNotesClientHtml.Extend;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Extend;
using System.ComponentModel;

namespace QuestNotesClientHtml.View.Main.Panel.SkillPanel
{
    public class SkillView
         : HtmlControlBase
    {
        /// <summary>
        /// Kept separately from DataContext. Reloads and CanLevelUp always go to this instance,
        /// even after DataContext changes.
        /// </summary>
        private SkillActionViewModel _viewModel;

        private CheckBox checkboxSkillAction;

        private CheckBox checkboxSkillReaction;

        private CheckBox checkboxSkillPassive;

        private OwnSkillListView listView;

        private Button buttonDetail;

        private HtmlElement buttonUse;

        public SkillView()
        {
            this.InitializeComponent();
            var viewModel = new SkillActionViewModel();
            // Subscribed before DataContext is set, so toggle changes always reload this list.
            viewModel.SkillTimingChanged += ActionViewModel_SkillTimingChanged;
            this.DataContext = viewModel;
            this._viewModel = viewModel;
            this.DataContextChanged += this.SkillView_DataContextChanged;
            this.buttonDetail.Clicked += this.buttonDetail_Clicked;
            this.buttonUse.Clicked += this.buttonUse_Clicked;
            this.Loaded += this.SkillView_Loaded;
        }

        private void ActionViewModel_SkillTimingChanged(object sender, EventArgs e)
        {
            this._viewModel.Load();
        }

        private void SkillView_Loaded(object sender, EventArgs e)
        {
            this._viewModel.Load();
        }

        private void buttonUse_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Runs the selected skill for the current character and passes along the tactics
            // view's AddAction and SelectedActionDataForReaction. Without a selection, only a
            // message is logged.
            var skill = this.listView.SelectedItem as CharacterSkill;
            if (skill != null)
            {
                skill.Invoke(UserDataManager.Character.Id, QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().TacticsView.ViewModel.AddAction, QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().TacticsView.ViewModel.SelectedActionDataForReaction);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("選択してください。");
            }
        }

        private void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Shows details of the selected skill, or logs a message when nothing is selected.
            var skill = this.listView.SelectedItem as CharacterSkill;
            if (skill != null)
            {
                DetailView.Show(skill);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。");
            }
        }

        private void SkillView_DataContextChanged(object sender, EventArgs e)
        {
            // Removing before adding keeps a single handler on the player character however often
            // DataContext changes.
            UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged -= PlayerCharacter_PropertyChanged;
            UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged += PlayerCharacter_PropertyChanged;
            this._viewModel.Load();
            this.RefreshCanLevelUp();
        }

        private void PlayerCharacter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CP changes affect whether a level up is possible.
            if (e.IsPropertyOf(PhoneGapSharpCore.Capitalize.With("CP")))
            {
                this.RefreshCanLevelUp();
            }
        }

        private void RefreshCanLevelUp()
        {
            // Level up is off during a quest or when CP is below 3. For example, CP 2 gives false
            // and CP 3 gives true when not in a quest.
            if (UserDataManager.IsInQuest())
            {
                this.SetCanLevelUp(false);
            }
            else if ((UserDataManager.Character.CharacterBase.PlayerCharacter.CP < 3))
            {
                this.SetCanLevelUp(false);
            }
            else
            {
                this.SetCanLevelUp(true);
            }
        }

        private void SetCanLevelUp(bool canLevelUp)
        {
            this._viewModel.CanLevelUp = canLevelUp;
        }

        private void InitializeComponent()
        {
            this.checkboxSkillAction = this.FindElement<CheckBox>("checkboxSkillAction");
            this.checkboxSkillReaction = this.FindElement<CheckBox>("checkboxSkillReaction");
            this.checkboxSkillPassive = this.FindElement<CheckBox>("checkboxSkillPassive");
            this.listView = this.FindControl<OwnSkillListView>("listView");
            this.buttonDetail = this.FindElement<Button>("buttonDetail");
            this.buttonUse = this.FindElement("buttonUse");
        }
    }
}
