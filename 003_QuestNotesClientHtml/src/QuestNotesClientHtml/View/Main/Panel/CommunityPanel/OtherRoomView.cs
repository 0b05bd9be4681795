/*
 * Shows a room the user has not joined: its characters, their count, and Join, Cancel and Detail
 * buttons. OtherRoomCharacterViewModel fills its item list from the room's LoadFromRoomId result.
 * The view starts that load when it is loaded and, once it finishes, writes the room's character
 * count through the dispatcher continuation. Joining raises Joined for whoever listens and then
 * closes this panel; Cancel closes it without joining.
 */
using System;
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using PhoneGapSharpCore.Document;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Effect;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Character;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesClientHtml.View.Common;
using PhoneGapSharpCore.Json;

namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    public class OtherRoomCharacterViewModel :SelectorViewModelBase<Character>
    {
        [Bindable]
        public Room Room { get; set; }
        public OtherRoomCharacterViewModel(Room room)
        {
            this.Room = room;
        }

        public override Task Load()
        {
            // Items are cleared before the asynchronous load starts, so the list shows empty until
            // the continuation adds the loaded characters.
            this.Items.Clear();
            // The continuation reads p.Result, so if the load faults, reading it rethrows inside
            // the continuation and no items are added.
            return this.Room.LoadFromRoomId().ContinueWith(p =>
            {
                foreach (var d in p.Result)
                {
                    this.Items.Add(d);
                }
            });
        }

        /// <summary>
        /// Caption for the selector's select button, supplied by this view model so the shared
        /// selector shows the detail label here.
        /// </summary>
        public override string SelectButtonText
        {
            get { return "詳細"; }
        }
    }
    public class OtherRoomView : HtmlControlBase
    {
        OtherRoomCharacterViewModel _viewModel;

        HtmlElement container;
        HtmlElement buttonCancel;
        HtmlElement currentCount;
        HtmlElement maxCount;
        HtmlElement butonJoin;
        CharacterListView characterListView;
        HtmlElement buttonDetail;

        public event EventHandler Joined;
        protected virtual void OnJoined()
        {
            if (Joined != null)
            {
                Joined(this, new EventArgs());
            }
        }

        public OtherRoomView(Room room)
        {
            this.InitializeComponent();
            
            _viewModel = new OtherRoomCharacterViewModel(room);
            this.DataContext = _viewModel;

            // The same view model is the context of both this view and its character list, so the
            // markup's Room bindings and the list's items read one object.
            this.characterListView.DataContext = _viewModel;

            this.butonJoin.Clicked += butonJoin_Clicked;
            this.buttonCancel.Clicked += buttonCancel_Clicked;
            this.buttonDetail.Clicked += buttonDetail_Clicked;

            this.Loaded += OtherRoomView_Loaded;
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

        void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Closing goes through the shared panel container; no join is made and Joined is not
            // raised.
            PanelContainer.Instance.Close(this);
        }

        void OtherRoomView_Loaded(object sender, EventArgs e)
        {
            _viewModel.Load().ContinueWithOnDispatcher(p =>
            {
                // The count is read from Room.Characters after Load completes, not from the view
                // model's item list.
                this.currentCount.Text = _viewModel.Room.Characters.Count.ToString();
            });
        }

        void butonJoin_Clicked(object sender, HtmlElementEventArgs e)
        {
            _viewModel.Room.Join().ContinueWithIfOnDispatcher(p =>
            {
                // Joined is raised before Close, so its handlers run while this view is still in
                // the container.
                this.OnJoined();
                
                PanelContainer.Instance.Close(this);
            });        
        }

        private void InitializeComponent()
        {
            container = this.FindElement("container");
            buttonCancel = this.FindElement("buttonCancel");
            currentCount = this.FindElement("currentCount");
            maxCount = this.FindElement("maxCount");
            butonJoin = this.FindElement("butonJoin");
            characterListView = this.FindControl<CharacterListView>("characterListView");
            buttonDetail = this.FindElement("buttonDetail");
        }
    }
}
