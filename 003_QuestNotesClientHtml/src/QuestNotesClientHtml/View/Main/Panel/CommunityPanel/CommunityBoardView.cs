/*
 * Shows the current board's name with a private or public label, and lists the board's characters
 * through a view model that only the character list binds to. The constructor only wires the
 * controls; SetBoard must be called to fill the labels and load the list. The Detail and Talk
 * buttons both act on the list's selected character, and with nothing selected they write the same
 * selection prompt to the main log.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Character;

namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    public class CommunityBoardView : HtmlControlBase
    {
        BoardCharacterSelectorViewModel _viewModel;

        HtmlElement spanBoardName;
        HtmlElement spanBoardType;
        CharacterListView characterListView;
        Button buttonDetail;
        Button buttonTalk;

        public CommunityBoardView()
        {
            this.InitializeComponent();

            // The view model becomes the data context of the character list only, not of this
            // whole control, so only the list binds to it.
            _viewModel = new BoardCharacterSelectorViewModel();
            this.characterListView.DataContext = _viewModel;

            buttonDetail.Clicked += buttonDetail_Clicked;
            this.buttonTalk.Clicked += ButtonTalk_Clicked;
        }

        void ButtonTalk_Clicked(object sender, HtmlElementEventArgs e)
        {
            var character = characterListView.SelectedItem;
            if (character != null)
            {
                UserDataManager.MainView.ShowTalkView(character.Id);
            }
            else
            {
                // With no selection the user gets a prompt in the main log and no talk view opens.
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。", null);
            }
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

        public void SetBoard(QuestNotesCommon.Model.Entity.Board board)
        {
            spanBoardName.Text = board.Name;

            // The private or public label comes from the user's current board data, not from the
            // board passed in; only the name is read from the argument.
            if (UserDataManager.BoardData.IsIsolatedByParty)
            {
                spanBoardType.Text = "プライベート";
            }
            else
            {
                spanBoardType.Text = "パブリック";
            }

            // Loading is started after the labels are set and is not awaited here, so the labels
            // can show before the list is filled.
            _viewModel.Load();
        }

        /// <summary>
        /// Binds the fields to elements found by id in this control's markup; it runs first in the
        /// constructor because the event hookups after it use these fields.
        /// </summary>
        private void InitializeComponent()
        {
            spanBoardName = this.FindElement("spanBoardName");
            spanBoardType = this.FindElement("spanBoardType");
            characterListView = this.FindControl<CharacterListView>("characterListView");
            buttonDetail = this.FindElement<Button>("buttonDetail");
            buttonTalk = this.FindElement<Button>("buttonTalk");
        }
    }
}
