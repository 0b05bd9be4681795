/*
 * Panel for the player's own room. It shows a create form while the player is in no room; inside a
 * room it shows the room's name, password state, owner, maximum count and members, with detail and
 * leave buttons. Refresh reads the player's current Room, switches between the two sections, and
 * opens or closes the room window. The Room setter moves the PropertyChanged subscription, so
 * label updates follow only the current room. Editing and creating a room both build a new Room
 * object and call Edit or Create on it.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesClientHtml.View.Main.Window.Room;
using QuestNotesCommon;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

using QuestNotesCommon.View;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    public class RoomManagerView : HtmlControlBase
    {
        /// <summary>
        /// Holds the content of the open room window, or null when there is none. Refresh uses it
        /// so that only one window is opened, and closes it on leaving.
        /// </summary>
        public RoomWindowView RoomWindowView { get; set; }
        /// <summary>
        /// VM
        /// </summary>
        RoomCharacterViewModel _viewModel;

        /// <summary>
        /// 表示対象のルーム
        /// </summary>
        Room _room;

        HtmlElement container;
        HtmlElement buttonCancel;
        HtmlElement divCreate;
        TextBox textBoxName;
        TextBox textBoxPassword;
        Select selectAttendeeCount;
        HtmlElement butonCreate;
        HtmlElement divLeave;
        EditableLabelView editableLabelViewRoomName;
        EditableLabelView editableLabelViewPassowrd;
        HtmlElement spanOwnerName;
        HtmlElement spanMaxCount;
        CharacterListView characterListView;
        Button buttonDetail;
        Button butonLeave;

        public Room Room
        {
            get
            {
                return _room;
            }
            set 
            {
                // The old room is unsubscribed before the new one is subscribed, so only the
                // current room drives Room_PropertyChanged. Setting the same room again detaches
                // it and then attaches it once more.
                if (_room != null)
                {
                    _room.PropertyChanged -= Room_PropertyChanged;
                }
                if (value != null)
                {
                    value.PropertyChanged += Room_PropertyChanged;
                }
                _room = value;
            }
        }
        public RoomManagerView()
        {
            InitializeComponent();

            // Loading calls Refresh, so the sections match the player's room state before the view
            // is shown.
            Loading += RoomManagerView_Loading;
            butonCreate.Clicked += butonCreate_Clicked;
            editableLabelViewPassowrd.Label = "パスワード:";
            editableLabelViewRoomName.Label = "ルーム名:";
            editableLabelViewPassowrd.CascadeDataContextEnabled = false;
            editableLabelViewRoomName.CascadeDataContextEnabled = false;

            // Both labels share one handler, which uses the sender to tell them apart.
            editableLabelViewPassowrd.EditComepleted += editableLabelView_EditComepleted;
            editableLabelViewRoomName.EditComepleted += editableLabelView_EditComepleted;
            editableLabelViewPassowrd.InputType = InputType.Password;

            // キャラ一覧
            _viewModel = new RoomCharacterViewModel();
            // The member list gets its own view model, which is filled by Refresh through Load.
            characterListView.DataContext = _viewModel;

            //　部屋の参加者一覧
            characterListView.Visibility = PhoneGapSharpCore.Document.Visibility.Collapsed;
            buttonDetail.Visibility = Visibility.Collapsed;
            butonLeave.Clicked += butonLeave_Clicked;
            butonLeave.Visibility = Visibility.Collapsed;
            buttonDetail.Clicked += buttonDetail_Clicked;
            buttonCancel.Clicked += ButtonCancel_Clicked;
        }

        private void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Closes this panel in the nearest PanelContainer ancestor.
            var container = this.FindParent<PanelContainer>();
            container.Close(this);
        }


        void butonLeave_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Does nothing when the player is in no room.
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null)
            {
                UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Leave();
            }
        }

        void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
        {

            // A member must be selected; with no selection, a message is written to the log
            // instead.
            var character = characterListView.SelectedItem;
            if (character != null)
            {
                DetailView.Show(character);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。");
            }
        }


        void editableLabelView_EditComepleted(object sender, QuestNotesCommon.Extend.EventArgs<string> e)
        {
            // Builds a new Room from the label texts and calls Edit. Password is set only when the
            // password label raised the event; editing the name sends null. MaxCount is copied
            // from the player's current room, so a room must exist.
            var room = new Room()
            {
                Name = editableLabelViewRoomName.Text,
                Password = sender == editableLabelViewPassowrd ? editableLabelViewPassowrd.Text : null,
                MaxCount = UserDataManager.Character.CharacterBase.PlayerCharacter.Room.MaxCount
            };
            room.Edit();
        }

        void butonCreate_Clicked(object sender, HtmlElementEventArgs e)
        {
            // An empty name writes a message to the log and stops without creating anything.
            if (string.IsNullOrEmpty(textBoxName.Value))
            {
                QuestNotesCommon.Manager.UserDataManager.MainView.LogView.AddMessage("ルーム名を入力してください。");
                return;
            }

            var room = new Room()
            {
                Name = textBoxName.Value,
                Password = textBoxPassword.Value,
                MaxCount = int.Parse(selectAttendeeCount.Value)
            };
            room.Create();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        void RoomManagerView_Loading(object sender, EventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// 更新を行う
        /// </summary>
        public void Refresh()
        {

            // The member view model is reloaded first, so the list matches the room being shown.
            _viewModel.Load();
            // Assigning through the property also moves the PropertyChanged subscription to this
            // room.
            Room = UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
            if (Room != null)
            {
                // 部屋にいる場合
                if (RoomWindowView == null)
                {
                    var window = new WindowView<RoomWindowView>();
                    RoomWindowView = window.WindowContent;
                    window.Show();
                }
                if (Room.IsSession)
                {
                    // セッションの場合
                    var cSce = DataContainerManager.CharacterScenarioContainer.GetByScenarioId(Room.Name);
                }


                butonLeave.Visibility = Visibility.Visible;
                buttonDetail.Visibility = Visibility.Visible;
                characterListView.Visibility = Visibility.Visible;

                divCreate.Visibility = Visibility.Collapsed;
                divLeave.Visibility = Visibility.Visible;
                // The label shows the literal text "password" when the room has a password; the
                // real password is not shown.
                if (Room.HasPassword)
                {
                    editableLabelViewPassowrd.Text = "password";
                }
                editableLabelViewRoomName.Text = Room.Name;

                // The owner's name comes from the character container lookup by OwnerId.
                var owner = DataContainerManager.CharacterContainer.Get(Room.OwnerId);
                spanOwnerName.Text = owner.Name;
                spanMaxCount.Text = Room.MaxCount.ToString();
                // Only the room's owner may edit the name and password labels.
                var isOwner = Room.OwnerId == UserDataManager.Character.Id;
                editableLabelViewPassowrd.IsEditable = isOwner;
                editableLabelViewRoomName.IsEditable = isOwner;
            }
            else
            {
                // 部屋にいない場合
                divCreate.Visibility = Visibility.Visible;
                divLeave.Visibility = Visibility.Collapsed;
                butonLeave.Visibility = Visibility.Collapsed;
                buttonDetail.Visibility = Visibility.Collapsed;
                characterListView.Visibility = Visibility.Collapsed;
                // The window is closed and the reference is cleared, so entering a room later
                // opens a new window.
                if (RoomWindowView != null)
                {
                    RoomWindowView.Window.Close();
                    RoomWindowView = null;
                }
            }
            return;
        }

        /// <summary>
        /// 部屋の持ち主のみ更新を行う。
        /// </summary>
        void RefreshOwner()
        {
            // Refresh runs only while both a character and a room are present.
            if (QuestNotesCommon.Manager.UserDataManager.Character != null &&
               Room != null)
            {
                this.Refresh();
            }
        }

        void Room_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            // The room is read from the player rather than from the sender. Each branch updates
            // only the labels for the property that changed.
            var room = QuestNotesCommon.Manager.UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
            if (e.IsPropertyOf(Capitalize.With("OwnerId")))
            {
                var isOwner = room.OwnerId == UserDataManager.Character.Id;
                editableLabelViewPassowrd.IsEditable = isOwner;
                editableLabelViewRoomName.IsEditable = isOwner;
                var owner = DataContainerManager.CharacterContainer.Get(room.OwnerId);
                spanOwnerName.Text = owner.Name;
            }
            else if (e.IsPropertyOf(Capitalize.With("HasPassword")))
            {
                if (room.HasPassword)
                {
                    editableLabelViewPassowrd.Text = "password";
                }
                else
                {
                    // Clears the label when the room no longer has a password.
                    editableLabelViewPassowrd.Text = "";
                }
            }
            else if (e.IsPropertyOf(Capitalize.With("Name")))
            {
                editableLabelViewRoomName.Text = room.Name;
            }
            else if (e.IsPropertyOf(Capitalize.With("MaxCount")))
            {
                spanMaxCount.Text = room.MaxCount.ToString();
            }
            else if (e.IsPropertyOf(Capitalize.With("OwnerId")))
            {
                RefreshOwner();
            }
        }

        /// <summary>
        /// Fills each field from the markup by id; the editable labels and the character list are
        /// found as controls, the rest as elements.
        /// </summary>
        void InitializeComponent()
        {
            container = FindElement("container");
            buttonCancel = FindElement("buttonCancel");
            divCreate = FindElement("divCreate");
            textBoxName = FindElement<TextBox>("textBoxName");
            textBoxPassword = FindElement<TextBox>("textBoxPassword");
            selectAttendeeCount = FindElement<Select>("selectAttendeeCount");
            butonCreate = FindElement("butonCreate");
            divLeave = FindElement("divLeave");
            editableLabelViewRoomName = FindControl<EditableLabelView>("editableLabelViewRoomName");
            editableLabelViewPassowrd = FindControl<EditableLabelView>("editableLabelViewPassowrd");
            spanOwnerName = FindElement("spanOwnerName");
            spanMaxCount = FindElement("spanMaxCount");
            characterListView = FindControl<CharacterListView>("characterListView");
            buttonDetail = FindElement<Button>("buttonDetail");
            butonLeave = FindElement<Button>("butonLeave");
        }
    }
}
