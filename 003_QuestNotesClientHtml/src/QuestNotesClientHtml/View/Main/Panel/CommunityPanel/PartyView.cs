/*
 * Shows the party tab: the party manager section plus a list of members from a party view model. A
 * DataContext change picks JoinParty or LeaveParty according to whether the user's character has a
 * party. Both refresh the manager section and reload the view model; they differ only in whether
 * the list and the Detail button are shown.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Character;


namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    public class PartyView : HtmlControlBase
    {
        HtmlElement container;
        PartyManagerView partyManagerView;
        CharacterListView characterListView;
        Button buttonDetail;

        /// <summary>
        /// Created when the field is initialized, so it already exists when the constructor assigns
        /// it to the list.
        /// </summary>
        PartyCharacterSelectorViewModel _viewModel = new PartyCharacterSelectorViewModel();
        public PartyView()
        {
            this.InitializeComponent();

            // The list height is the screen height minus 300, for example 1000 on a 1300-high
            // screen.
            this.characterListView.Height = Screen.Height - 300;

            characterListView.DataContext = _viewModel;

            this.buttonDetail.Clicked += buttonDetail_Clicked;
            // Nothing else in this class calls JoinParty or LeaveParty, so the initial state
            // depends on a data context change or on outside callers.
            this.DataContextChanged += PartyView_DataContextChanged;
        }

        void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
        {
            var character = characterListView.SelectedItem;
            if (character != null)
            {
                DetailView.Show(character);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。", null);
            }
        }

        /// <summary>
        /// Reads party state from UserDataManager, not from the new data context, so any context
        /// change re-checks membership.
        /// </summary>
        void PartyView_DataContextChanged(object sender, EventArgs e)
        {
            if (UserDataManager.Character.Party != null)
            {
                JoinParty();
            }
            else
            {
                LeaveParty();
            }
        }

        public void JoinParty()
        {
            characterListView.Visibility = Visibility.Visible;
            this.buttonDetail.Visibility = Visibility.Visible;
            this.partyManagerView.Refresh();
            _viewModel.Load();
        }
        public void LeaveParty()
        {
            characterListView.Visibility = Visibility.Collapsed;
            this.buttonDetail.Visibility = Visibility.Collapsed;
            this.partyManagerView.Refresh();
            // The view model is reloaded even after leaving, so its items follow the no-party
            // state while the list is hidden.
            _viewModel.Load();
        }

        private void InitializeComponent()
        {
            container = this.FindElement("container");
            partyManagerView = this.FindControl<PartyManagerView>("partyManagerView");
            characterListView = this.FindControl<CharacterListView>("characterListView");
            buttonDetail = this.FindElement<Button>("buttonDetail");
        }
    }
}
