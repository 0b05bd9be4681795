/*
 * Community panel that lists rooms through RoomSearchWindowViewModel. Selecting a room opens an
 * OtherRoomView for it. The create/manage button puts a single reused RoomManagerView into the
 * panel container. Refresh sets the button caption from whether the player is in a room and then
 * refreshes that manager view.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Main.Window.Room;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    public class RoomView : HtmlControlBase
    {
        /// <summary>
        /// 現在表示している他人の部屋画面
        /// </summary>
        OtherRoomView _currentView;

        HtmlElement container;
        HtmlElement buttonCreate;
        ListView listView;

        public RoomManagerView ManagerView { get; private set; }
        public RoomView()
        {
            // パネルとして使うためOnLoadに処理しない

            InitializeComponent();
            // Setup happens in the constructor rather than on load, as noted above.
            DataContext = new RoomSearchWindowViewModel();
            buttonCreate.Clicked += ButtonCreate_Clicked;
            // One manager view is created here and reused each time the button is clicked.
            ManagerView = new RoomManagerView();
            listView.SelectionChanged += listView_SelectionChanged;
        }

        /// <summary>
        /// Reloads the room list through the search view model.
        /// </summary>
        public void SetBoard(QuestNotesCommon.Model.Entity.Board board)
        {
            (DataContext as RoomSearchWindowViewModel).Load();
        }
        /// <summary>
        /// 部屋を作る、もしくは部屋の編集
        /// </summary>
        void ButtonCreate_Clicked(object sender, HtmlElementEventArgs e)
        {

            PanelContainer.Instance.Replace(ManagerView);
        }


        /// <summary>
        /// 部屋の一覧から選択したとき
        /// </summary>
        void listView_SelectionChanged(object sender, HtmlElementEventArgs e)
        {
            var selected = listView.SelectedItem as Room;
            // A cleared selection yields null and is ignored.
            if (selected == null)
            {
                return;
            }
            // The previously opened room view is closed first, so only one OtherRoomView from this
            // list is open at a time.
            if (_currentView != null)
            {
                PanelContainer.Instance.Close(_currentView);
            }
            _currentView = new OtherRoomView(selected);
            PanelContainer.Instance.Open(_currentView);
        }


        /// <summary>
        /// 全更新を行います
        /// </summary>
        public void Refresh()
        {
            // タブ名変更
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null)
            {
                // The caption reads "ルームの管理" when the player is in a room and "ルームの新規作成"
                // otherwise.
                buttonCreate.Text = "ルームの管理";
            }
            else
            {
                buttonCreate.Text = "ルームの新規作成";

            }
            // The manager view is refreshed as well, so its sections match the same room state.
            ManagerView.Refresh();
        }

        void InitializeComponent()
        {
            container = FindElement("container");
            buttonCreate = FindElement("buttonCreate");
            listView = FindElement<ListView>("listView");
        }
    }
}
