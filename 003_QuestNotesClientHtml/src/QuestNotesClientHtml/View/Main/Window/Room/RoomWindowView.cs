/*
 * Runs the chat window for the room the player is currently in. On Loading it takes that room,
 * subscribes to its PropertyChanged to keep the title up to date, builds a RoomLogViewModel whose
 * face comes from the main log view, and sets it as DataContext and as the conversation view's
 * model. Enter and the send image both go through SendMessage. The face selector changes the face
 * used for later messages, while the stamp selector sends a stamp at once. Unloaded removes the
 * room subscription.
 */
using System;
using System.ComponentModel;
using PhoneGapSharpCore;
using QuestNotesClientHtml.View.Main.Log;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesClientHtml.View.Main.Panel.CommunityPanel;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.Extend;
using QuestNotesClientHtml.View.Main.Panel.TacticsPanel;
using KeyEventArgs = PhoneGapSharpCore.Document.Elements.KeyEventArgs;

namespace QuestNotesClientHtml.View.Main.Window.Room
{
	public class RoomLogViewModel : LogViewModel
	{
		[PhoneGapSharpCore.Json.Bindable]
		public string FaceUrl
		{
			get { return _faceUrl; }
			set
			{
				// Setting the same URL again raises no PropertyChanged.
				if (_faceUrl == value) {
					return;
				}

				_faceUrl = value;
				RaisePropertyChanged(Capitalize.With(nameof(FaceUrl)));
			}
		}

		private string _faceUrl;

		public RoomLogViewModel(QuestNotesCommon.Model.Entity.Room room) : base(room)
		{
		}
	}

	public class RoomWindowView : WindowViewBase, IRoomView, ILogView
	{
		private QuestNotesCommon.Model.Entity.Room _room;
		private RoomLogViewModel _roomLogView;


		/// <summary>
		/// Gives a typed view of DataContext and returns null when DataContext is not a
		/// LogViewModel.
		/// </summary>
		public LogViewModel ViewModel
		{
			get { return this.DataContext as LogViewModel; }
			private set { this.DataContext = value; }
		}


		public RoomWindowView()
		{
			InitializeComponent();
			
			imgFace.Clicked += ImgFace_Clicked;
			imgSend.Clicked += buttonSend_Clicked;
			imgStamp.Clicked += ImgStamp_Clicked;
			inputText.KeyUp += TextBox_KeyUp;
			buttonTarget.Clicked += ButtonTarget_Clicked;
			// The conversation gets the screen height minus 200 for the title, commands and input
			// row.
			conversationView.Height = Screen.Height - 200;

			//for window
			this.Loading += RoomWindowView_Loading;
			this.Unloaded += RoomWindowView_Unloaded;

			//command
			buttonLeave.Clicked += ButtonLeave_Clicked;
			buttonDetail.Clicked += ButtonDetail_Clicked;
		}

		private void ImgStamp_Clicked(object sender, HtmlElementEventArgs e)
		{
			var selector = new IconSelectorView(isStampMode :true);
			selector.Selected +=  (s, e2) =>
			{
				// A chosen stamp is sent at once, whereas a chosen face only changes FaceId and
				// FaceUrl.
				_roomLogView.SendStampMessage(e2.Value);
			};
			selector.ShowAtCursorLocation();
		}

		private void ImgFace_Clicked(object sender, HtmlElementEventArgs e)
		{
			var selector = new IconSelectorView(isStampMode: false);
			selector.Selected += (s, e2) =>
			{
				_roomLogView.FaceId = e2.Value;
				_roomLogView.FaceUrl = CharacterUtility.GetFaceImage(UserDataManager.Character, e2.Value);
			};
			selector.ShowAtCursorLocation();
		}

		private void RoomWindowView_Unloaded(object sender, EventArgs e)
		{
			// _room is set only in Loading, and removing the handler here stops the room from
			// calling back into a closed window.
			if (_room != null) {
				_room.PropertyChanged -= Room_PropertyChanged;
			}
		}

		#region Load

		private void ButtonDetail_Clicked(object sender, HtmlElementEventArgs e)
		{
			var mainPanel = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().MainPanelView;
			PanelContainer.Instance.Replace(mainPanel.CommunityView.RoomView.ManagerView);
		}

		private void ButtonLeave_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Leave();
		}

		void RoomWindowView_Loading(object sender, EventArgs e)
		{
			Window.SetBlackStyle();
			
			this.Title = "Room - " + UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Name;

			_room = UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
			_room.PropertyChanged += Room_PropertyChanged;

			//init logview
			_roomLogView = new RoomLogViewModel(_room);
			// The room chat starts with the same face as the main log view.
			_roomLogView.FaceId = UserDataManager.MainView.LogView.ViewModel.FaceId;
			_roomLogView.FaceUrl = CharacterUtility.GetFaceImage(UserDataManager.Character, _roomLogView.FaceId);

			this.ViewModel = _roomLogView;
			this.conversationView.UpdateViewModel(ViewModel);
		}

		private void Room_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The room is read again from the player; if it is null, for example after leaving,
			// the title keeps its last value.
			if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null) {
				Title = "Room - " + UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Name;
			}
		}

		#endregion

		#region Input

		void TextBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == KeyCode.Enter) {
				// The send waits for inputText.DelayBlur to finish; on the dispatcher it then
				// sends and refocuses the input for the next line.
				QuestNotesCommon.Extend.TaskExtend.ContinueWithOnDispatcher(inputText.DelayBlur(), p =>
				{
					Send();
					inputText.Focus();
				});
			}
		}

		#endregion

		#region Target

		void ButtonTarget_Clicked(object sender, HtmlElementEventArgs e)
		{
			var menu = new LogViewMenu(ViewModel);
			// The menu reports an index into ViewModel.TargetList, and the matching entry becomes
			// the message target.
			menu.Selected += (s, e2) => { ViewModel.Target = ViewModel.TargetList[e2.Value]; };
			menu.ShowAt(buttonTarget.GlobalId);
		}

		#endregion

		void buttonSend_Clicked(object sender, HtmlElementEventArgs e)
		{
			Send();
		}

		void Send()
		{
			this.ViewModel.SendMessage();
		}


		/// <summary>
		/// System messages go to the conversation and are marked read through OnRead; detailData is
		/// not used here.
		/// </summary>
		public void AddMessage(string content, QuestNotesCommon.Interface.IDetailData detailData = null)
		{
			this.conversationView.AddSystemMessage(content);
			this.ViewModel.OnRead();
		}


		public void Save()
		{
		}


		/// <summary>
		/// Only the log's character, fragments and type reach the conversation view.
		/// </summary>
		public void AddMessageLog(MessageLog log, bool addHistory = false)
		{
			this.conversationView.AddMessage(log.Character, log.Fragments, log.Type);
		}


		public override bool IsPercentWidth
		{
			get { return true; }
		}


		/// <summary>
		/// With IsPercentWidth true, the window takes 80% of the available width.
		/// </summary>
		public override double WindowWidth
		{
			get { return 0.8; }
		}

		#region Graph

		private HtmlElement container;
		private HtmlElement buttonDetail;
		private HtmlElement buttonLeave;
		private QuestNotesClientHtml.View.Main.Log.ConversationView conversationView;
		private Image imgFace;
		private HtmlElement divCommand;
		private TextBox inputTarget;
		private HtmlElement buttonTarget;
		private HtmlElement divMessage;
		private TextBox inputText;
		private Image imgStamp;
		private Image imgSend;
		
		private void InitializeComponent()
		{
			container = FindElement("container");
			buttonDetail = FindElement("buttonDetail");
			buttonLeave = FindElement("buttonLeave");
			conversationView = FindControl<ConversationView>("conversationView");
			imgFace = FindElement<Image>("imgFace");
			divCommand = FindElement("divCommand");
			inputTarget = FindElement<TextBox>("inputTarget");
			buttonTarget = FindElement("buttonTarget");
			divMessage = FindElement("divMessage");
			inputText = FindElement<TextBox>("inputText");
			imgStamp = FindElement<Image>("imgStamp");
			imgSend = FindElement<Image>("imgSend");
		}

		#endregion
	}
}
