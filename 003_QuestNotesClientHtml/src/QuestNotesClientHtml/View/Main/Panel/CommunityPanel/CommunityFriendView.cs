/*
 * Lists the player's friends and pending friend requests, and lets the user accept, delete or
 * cancel, open details, or start a talk with the selected entry. The view model loads whenever the
 * control is loaded, and again whenever the user's character changes to a non-null one. That
 * subscription is added in Loaded and removed in Unloaded, so a detached view stops reloading.
 * Selection changes decide which controls show: Accept only for a request waiting for acceptance,
 * and the talk area only for friended player characters. Each action calls the current character's
 * PlayerCharacter with the target's id.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Character;

namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    public class CommunityFriendView : HtmlControlBase
    {
        FriendSelectorViewModel _viewModel;

        HtmlElement buttonAccept;
        HtmlElement buttonDelete;
        HtmlElement listContainer;
        ListView listView;
        Button buttonDetail;
        HtmlElement divTalk;
        Button buttonTalk;

        public CommunityFriendView()
        {
            this.InitializeComponent();
            // Cascading is switched off before the view model is assigned as this control's
            // DataContext further down.
            this.CascadeDataContextEnabled = false;

            this.Loaded += CommunityFriendView_Loaded;
            this.Unloaded += CommunityFriendView_Unloaded;
            this.listView.SelectionChanged += listView_SelectionChanged;
            this.buttonAccept.Clicked += buttonAccept_Clicked;
            this.buttonDetail.Clicked += buttonDetail_Clicked;
            this.buttonDelete.Clicked += buttonDelete_Clicked;

            // Accept starts hidden because nothing is selected yet; listView_SelectionChanged
            // shows it for requests waiting for acceptance.
            this.buttonAccept.Visibility = Visibility.Collapsed;

            this.buttonTalk.Clicked += ButtonTalk_Clicked;

            _viewModel = new FriendSelectorViewModel();
            this.DataContext = _viewModel;
        }

        void ButtonTalk_Clicked(object sender, HtmlElementEventArgs e)
        {
            var character = listView.SelectedItem as CharacterFriend;
            if (character != null)
            {
                // The talk view is opened with the target's id, not the id of the CharacterFriend
                // entry itself.
                UserDataManager.MainView.ShowTalkView(character.PlayerCharacterTarget.Id);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。", null);
            }
        }

        void CommunityFriendView_Unloaded(object sender, EventArgs e)
        {
            // Pairs with the subscription in CommunityFriendView_Loaded; the event is static on
            // UserDataManager, so without this the handler would keep reloading the list after the
            // view is gone.
            UserDataManager.CharacterChanged -= UserDataManager_CharacterChanged;
        }

        void UserDataManager_CharacterChanged(object sender, EventArgs e)
        {
            // A change to no character is ignored, so the list keeps its last contents instead of
            // loading without a character.
            if (UserDataManager.Character == null) return;
            _viewModel.Load();
        }

        void buttonDelete_Clicked(object sender, HtmlElementEventArgs e)
        {
            var character = listView.SelectedItem as CharacterFriend;
            if (character != null)
            {
                // A friended entry is removed as a friend; any other state, such as a request
                // still pending, is cancelled as a request. With no selection nothing happens and
                // no prompt is logged.
                if (character.FriendState == FriendState.Friended)
                {
                    //フレンド削除
                    UserDataManager.Character.CharacterBase.PlayerCharacter.RemoveFriend(character.PlayerCharacterTarget.Id);
                }
                else
                {
                    //フレンド申請を取り消す
                    UserDataManager.Character.CharacterBase.PlayerCharacter.CancelFriendRequest(character.PlayerCharacterTarget.Id);
                }
            }
        }

        void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
        {
            var character = listView.SelectedItem as CharacterFriend;
            if (character != null)
            {
                // The detail view gets a new Character that holds only the target id, not the
                // selected entry's own data.
                DetailView.Show(new Character() { Id = character.PlayerCharacterTarget.Id });
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。", null);
            }
        }

        void buttonAccept_Clicked(object sender, HtmlElementEventArgs e)
        {
            var character = listView.SelectedItem as CharacterFriend;
            if (character != null)
            {
                // Nothing checks the entry's state here; the Accept button is only visible for
                // WaitForAccept entries, so that visibility is what limits this call.
                UserDataManager.Character.CharacterBase.PlayerCharacter.AcceptFriendRequest(character.PlayerCharacterTarget.Id);
            }
        }

        void listView_SelectionChanged(object sender, HtmlElementEventArgs e)
        {
            // When the selection is cleared or is not a CharacterFriend, both visibilities keep
            // their previous values.
            var character = listView.SelectedItem as CharacterFriend;
            if (character != null)
            {
                if (character.FriendState == FriendState.WaitForAccept)
                {
                    this.buttonAccept.Visibility = Visibility.Visible;
                }
                else
                {
                    this.buttonAccept.Visibility = Visibility.Collapsed;
                }

                // Talk needs both an accepted friendship and a target whose base is a player
                // character; for example, a friended non-player entry hides the talk area.
                if (character.FriendState == FriendState.Friended 
                    && character.PlayerCharacterTarget.CharacterBase.IsPlayerCharacter)
                {
                    this.divTalk.Visibility = Visibility.Visible;
                }
                else
                {
                    this.divTalk.Visibility = Visibility.Collapsed;
                }
            }
        }

        void CommunityFriendView_Loaded(object sender, EventArgs e)
        {
            // Subscribing here rather than in the constructor ties the handler to the time the
            // view is attached, matching the removal in Unloaded.
            UserDataManager.CharacterChanged += UserDataManager_CharacterChanged;
            _viewModel.Load();
        }

        private void InitializeComponent()
        {
            buttonAccept = this.FindElement("buttonAccept");
            buttonDelete = this.FindElement("buttonDelete");
            listContainer = this.FindElement("listContainer");
            listView = this.FindElement<ListView>("listView");
            buttonDetail = this.FindElement<Button>("buttonDetail");
            divTalk = this.FindElement("divTalk");
            buttonTalk = this.FindElement<Button>("buttonTalk");
        }
    }
}
