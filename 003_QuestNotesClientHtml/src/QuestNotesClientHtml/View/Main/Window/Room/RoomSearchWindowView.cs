/*
 * Lists the rooms in UserDataManager.Rooms through RoomSearchWindowViewModel. Selecting a room
 * opens an OtherRoomView in the panel container, and the window closes only once that room is
 * joined. The add button switches the main panel to the community view, selects tabs there and
 * closes the window.
 */
using System;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesClientHtml.View.Main.Panel.CommunityPanel;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesCommon.Manager;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;

namespace QuestNotesClientHtml.View.Main.Window.Room
{
	public class RoomSearchWindowView : WindowViewBase
	{
		#region Constructors

		public RoomSearchWindowView()
		{
			InitializeComponent();

			buttonClose.Clicked += buttonClose_Clicked;
			buttonAdd.Clicked += buttonAdd_Clicked;

			// The window takes 70% of the screen height, and the list gets that height minus 60
			// for the buttons.
			Height = Screen.Height * 0.7;
			listView.Height = Height.Value - 60;
			listView.SelectionChanged += listView_SelectionChanged;
			DataContext = new RoomSearchWindowViewModel();
			this.Loading += RoomSearchWindowView_Loading;
		}

		void RoomSearchWindowView_Loading(object sender, EventArgs e)
		{
			Title = "RoomSearch";
		}

		void buttonAdd_Clicked(object sender, HtmlElementEventArgs e)
		{
			var mainPanel = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().MainPanelView;
			// The tab indices are set in a continuation, so they apply only after the community
			// view has replaced the current panel.
			PanelContainer.Instance.Replace(mainPanel.CommunityView)
				.ContinueWith(task =>
				{
					mainPanel.CommunityView.TabControl.SelectedIndex = 3;
					mainPanel.ConfigView.TabControl.SelectedIndex = 2;
				});

			this.Window.Close();
		}

		void listView_SelectionChanged(object sender, HtmlElementEventArgs e)
		{
			var target = listView.SelectedItem as QuestNotesCommon.Model.Entity.Room;
			// A selection that is cleared or is not a Room does nothing.
			if (target == null) {
				return;
			}

			var other = new OtherRoomView(target);
			// Just viewing a room leaves the search window open; it closes when the user joins.
			other.Joined += (s, e2) =>
			{
				this.Window.Close();
			};
			PanelContainer.Instance.Replace(other);
		}

		void buttonClose_Clicked(object sender, HtmlElementEventArgs e)
		{
			this.Window.Close();
		}


		public override bool IsPercentWidth
		{
			get { return true; }
		}


		/// <summary>
		/// Because IsPercentWidth is true, 0.5 means half the available width.
		/// </summary>
		public override double WindowWidth
		{
			get { return 0.5; }
		}

		#endregion

		#region Graph

		private HtmlElement container;
		private HtmlElement buttonAdd;
		private HtmlElement buttonClose;
		private ListView listView;
		
		private void InitializeComponent()
		{
			container = FindElement("container");
			buttonAdd = FindElement("buttonAdd");
			buttonClose = FindElement("buttonClose");
			listView = FindElement<ListView>("listView");
		}

		#endregion
	}


	public class RoomSearchWindowViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.Room>
	{
		public RoomSearchWindowViewModel()
		{
		}


		public override System.Threading.Tasks.Task Load()
		{
			// The items are cleared first and then refilled with the current rooms after binding
			// the collection; the method returns null instead of a Task.
			this.Items.Clear();

			BindCollection(UserDataManager.Rooms);
			foreach (var room in UserDataManager.Rooms) {
				this.Items.Add(room);
			}

			return null;
		}
	}
}
