/*
 * Shows the header of the current board: whether it is open to all or closed to the party, whether
 * the player is in a quest, the scenario name, the player's login status and links into the
 * community panel. The view stays hidden after construction until SetBoard fills it and makes it
 * visible. Between Loaded and Unloaded it listens to the player character and switches between the
 * join-info block and the in-private block whenever IsInPrivate changes.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Utility;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesClientHtml.View.Main.Panel.TacticsPanel;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Board
{
	public class BoardInfoView : HtmlControlBase
	{
		HtmlElement container;
		HtmlElement imageQuest;
		HtmlElement imageBoard;
		HtmlElement spanScenarioName;
		HtmlElement buttonMenu;
		LoginStatusView loginStatusView;
		HtmlElement divJoinInfo;
		HtmlElement spanPublic;
		HtmlElement spanPrivate;
		HtmlElement buttonLoginCount;
		HtmlElement buttonRoomCount;
		HtmlElement divInPrivate;
		HtmlElement imagePublic;
		HtmlElement imagePrivate;
		HtmlElement spanDefaultPanel;
		HtmlElement buttonDefault;

		public BoardInfoView()
		{
			InitializeComponent();

			// Cascading is turned off here, and SetBoard later gives loginStatusView its own data
			// context, the player character, instead of the board.
			CascadeDataContextEnabled = false;

			buttonMenu.Clicked += buttonMenu_Clicked;
			buttonDefault.Clicked += ButtonDefault_Clicked;

			Loaded += BoardInfoView_Loaded;
			Unloaded += BoardInfoView_Unloaded;
			buttonLoginCount.Clicked += ButtonLoginCount_Clicked;
			buttonRoomCount.Clicked += ButtonRoomCount_Clicked;

			// Hidden until the first SetBoard call, so the header never shows empty fields.
			Visibility = Visibility.Hidden;
		}

		void ButtonRoomCount_Clicked(object sender, HtmlElementEventArgs e)
		{
			MainPanelView mainPanel = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().MainPanelView;

			// The tab is chosen only after the Replace task finishes, so CommunityView is in place
			// before its second tab is selected.
			PanelContainer.Instance
				.Replace(mainPanel.CommunityView)
				.ContinueWith(task =>
				{
					mainPanel.CommunityView.TabControl.SelectedIndex = 1;
				});
		}

		void ButtonLoginCount_Clicked(object sender, HtmlElementEventArgs e)
		{
			MainPanelView mainPanel = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().MainPanelView;

			// Same path as the room-count button, but it selects the first tab.
			PanelContainer.Instance
				.Replace(mainPanel.CommunityView)
				.ContinueWith(task =>
				{
					mainPanel.CommunityView.TabControl.SelectedIndex = 0;
				});
		}

		void BoardInfoView_Unloaded(object sender, System.EventArgs e)
		{
			// Pairs with the subscription in Loaded. Without it, an unloaded view would keep
			// reacting to the character, and each reload would add another handler.
			UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged -= PlayerCharacter_PropertyChanged;
		}

		void BoardInfoView_Loaded(object sender, System.EventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged += PlayerCharacter_PropertyChanged;

			// The change event only reports later changes, so the current private state is applied
			// once on load.
			RefreshBoardJoinInfo();
		}

		/// <summary>
		/// Exactly one of divJoinInfo and divInPrivate is visible after each call.
		/// </summary>
		void RefreshBoardJoinInfo()
		{

			if (UserDataManager.Character.CharacterBase.PlayerCharacter.IsInPrivate)
			{
                divJoinInfo.Visibility = Visibility.Hidden;
                divInPrivate.Visibility = Visibility.Visible;
            }
			else
			{
                divJoinInfo.Visibility = Visibility.Visible;
                divInPrivate.Visibility = Visibility.Hidden;
            }
		}

		void PlayerCharacter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Other property changes on the character are ignored.
			if (e.IsPropertyOf(Capitalize.With("IsInPrivate")))
			{
				RefreshBoardJoinInfo();
			}
		}

		void ButtonDefault_Clicked(object sender, HtmlElementEventArgs e)
		{
			QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().MainPanelView.ShowDefaultPanel();
		}

		void buttonMenu_Clicked(object sender, HtmlElementEventArgs e)
		{
			BoardInfoViewMenu menu = new BoardInfoViewMenu();
			menu.ShowAt(buttonMenu.GlobalId);
		}

		/// <summary>
		/// A null panel hides the default-panel link. Any other panel shows it, but only a
		/// TacticsView changes the caption; other panel types keep whatever caption was set last.
		/// </summary>
		public void SetDefaultPanelShowButton(HtmlControlBase panel)
		{
			if (panel != null)
			{
				spanDefaultPanel.Visibility = Visibility.Visible;

				if (panel is TacticsView)
				{
					buttonDefault.Text = "タクティクスパネル";
				}
			}
			else
			{
				spanDefaultPanel.Visibility = Visibility.Hidden;
			}
		}

		public void SetBoard(BoardData boardData, QuestNotesCommon.Model.Entity.Board board)
		{
			// Each SetBoard hides the default-panel link, so SetDefaultPanelShowButton must be
			// called after it for the link to appear.
			spanDefaultPanel.Visibility = Visibility.Hidden;

			// Parties kept apart get the private icon and label, and all other boards get the
			// public pair, so only one of each pair is ever shown.
			if (boardData.IsIsolatedByParty)
			{
				imagePublic.Visibility = Visibility.Hidden;
				imagePrivate.Visibility = Visibility.Visible;

				spanPrivate.Visibility = Visibility.Visible;
				spanPublic.Visibility = Visibility.Hidden;
			}
			else
			{
				imagePublic.Visibility = Visibility.Visible;
				imagePrivate.Visibility = Visibility.Hidden;

				spanPrivate.Visibility = Visibility.Hidden;
				spanPublic.Visibility = Visibility.Visible;
			}

			if (UserDataManager.IsInQuest())
			{
				imageBoard.Visibility = Visibility.Hidden;
				imageQuest.Visibility = Visibility.Visible;
			}
			else
			{
				imageBoard.Visibility = Visibility.Visible;
				imageQuest.Visibility = Visibility.Hidden;
			}

			CharacterScenario characterScenario = UserDataManager.GetCharacterScenario();
			spanScenarioName.Text = characterScenario.Scenario.Name;

			DataContext = board;

			loginStatusView.DataContext = UserDataManager.Character.CharacterBase.PlayerCharacter;

			Visibility = Visibility.Visible;
		}


		private void InitializeComponent()
		{
			this.container = base.FindElement("container");
			this.imageQuest = base.FindElement("imageQuest");
			this.imageBoard = base.FindElement("imageBoard");
			this.spanScenarioName = base.FindElement("spanScenarioName");
			this.buttonMenu = base.FindElement("buttonMenu");
			this.loginStatusView = base.FindControl<LoginStatusView>("loginStatusView");
			this.divJoinInfo = base.FindElement("divJoinInfo");
			this.spanPublic = base.FindElement("spanPublic");
			this.spanPrivate = base.FindElement("spanPrivate");
			this.buttonLoginCount = base.FindElement("buttonLoginCount");
			this.buttonRoomCount = base.FindElement("buttonRoomCount");
			this.divInPrivate = base.FindElement("divInPrivate");
			this.imagePublic = base.FindElement("imagePublic");
			this.imagePrivate = base.FindElement("imagePrivate");
			this.spanDefaultPanel = base.FindElement("spanDefaultPanel");
			this.buttonDefault = base.FindElement("buttonDefault");
		}
	}
}
