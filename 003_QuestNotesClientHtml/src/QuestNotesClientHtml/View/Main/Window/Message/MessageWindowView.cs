using System;
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon;
using QuestNotesCommon.Command;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;

namespace QuestNotesClientHtml.View.Main.Window.Message
{
	/// <summary>
	/// Message window view.
	/// </summary>
	public class MessageWindowView : WindowViewBase, IMessageViewer
	{
		/// <summary>
		/// When false, OnNext ignores clicks; Refresh sets it back to true.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// The auto identifier.
		/// </summary>
		private string _autoId = "";

		/// <summary>
		/// Value taken from the input window; Refresh resets it to empty.
		/// </summary>
		private string _inputValue;

		private MessageViewModel _viewModel;

		/// <summary>
		/// The total text.
		/// </summary>
		string _totalText;

		private WindowView<MessageInputWindowView> _inputWindow;

		/// <summary>
		/// The showing text.
		/// </summary>
		string _showingText;

		private HtmlElement container = null;

		/// <summary>
		/// Board Background
		/// </summary>
		private HtmlElement boardBackground = null;

		/// <summary>
		/// Background
		/// </summary>
		private HtmlElement divBackground = null;

		private HtmlElement divEventType = null;

		private HtmlElement divIcon = null;

		private Image thumbnail = null;

		private HtmlElement divContent = null;

		private HtmlElement divNext = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="QuestNotesClientHtml.View.Main.Window.Message.MessageWindowView"/> class.
		/// </summary>
		public MessageWindowView()
		{
			InitializeComponent();
			// Show always acts on the most recently constructed view.
			Instance = this;
			Loading += MessageWindowView_Loading;
		}

		/// <summary>
		/// Messages the window view_ loading.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void MessageWindowView_Loading (object sender, EventArgs e)
		{
			this.Window.IsNoFrame = true;
		}

		/// <summary>
		/// Gets or sets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static MessageWindowView Instance { get; set; }

		/// <summary>
		/// Show
		/// </summary>
		/// <param name="messageCommandConsumer"></param>
		internal static void Show(IMessageCommandConsumer messageCommandConsumer)
		{
			// The consumer must be set before Refresh, which builds the view model from it.
			Instance.MessageCommandConsumer = messageCommandConsumer;
			Instance.Refresh ();
			Instance.Window.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;

			// Repositions only after the content is refreshed and the window is visible.
			Instance.Window.AdjustTop();
		}

		/// <summary>
		/// Clicked the next button.
		/// </summary>
		[ScriptCallable(typeof(ScriptCaller<MessageWindowView>))]
		public void OnNext()
		{
			if (!IsEnabled)
				return;
			GoNext();
		}

		/// <summary>
		/// Shows the input window.
		/// </summary>
		private void ShowInputWindow()
		{
			_inputWindow = new WindowView<MessageInputWindowView>();
			// The value is read from the input window before hiding and before the reference is
			// dropped.
			_inputWindow.WindowContent.Input += (s, e) =>
				{
					_inputValue = _inputWindow.WindowContent.GetInputValue ();
					Hide();
					_inputWindow = null;
				};
			_inputWindow.WindowContent.MessageCommandConsumer = MessageCommandConsumer;
			_inputWindow.WindowContent.Refresh ();
			_inputWindow.Show ();
		}

		/// <summary>
		/// Gos the next.
		/// </summary>
		private void GoNext()
		{
			// A null chunk means the message is exhausted.
			var text = _viewModel.GetNextChunk(true);
			if (text!=null)
			{
				// Appends to the running total while only the new chunk is shown.
				_totalText+=text;
				_showingText = text;
				ShowText ();
				OnChangedProcessMode(text);
			}
			else{
				divBackground.RemoveCssClass("enable");
				// With no options and no input requested, the window hides and the consumer moves
				// on; otherwise the next marker hides and the input window takes over.
				if (!MessageCommandConsumer.SelectableOptions.Any() && MessageCommandConsumer.MessageCommand.InputDataType == InputDataType.None)
				{
					Hide ();
					MessageCommandConsumer.GoNext ();
				}
				else
				{
					divNext.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
					ShowInputWindow ();
				}
			}
		}

		/// <summary>
		/// Hide window.
		/// </summary>
		private void Hide()
		{
			if (this.Window == null)
				return;
			this.Window.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
			Clear ();
		}

		/// <summary>
		/// Gets the input value.
		/// </summary>
		/// <returns>The input value.</returns>
		public virtual string GetInputValue()
		{
			return _inputValue;
		}

		/// <summary>
		/// Shows the text.
		/// </summary>
		private void ShowText()
		{
			string text = _showingText.ReplaceNewLineEncoded();
			Invoke("showText", text);
		}

		/// <summary>
		/// Gets the current text.
		/// </summary>
		/// <returns>The current text.</returns>
		public virtual string GetCurrentText()
		{
			return _totalText;
		}

		/// <summary>
		/// Refresh the window.
		/// </summary>
		public void Refresh()
		{
			Clear ();
			_totalText = "";
			_inputValue = "";
			// A new view model on each refresh restarts chunking for the current consumer.
			_viewModel = new MessageViewModel(MessageCommandConsumer, this);
			IsEnabled = true;
			this.Title = _viewModel.GetTitle ();

			if (MessageCommandConsumer.Invoker != null && MessageCommandConsumer.Invoker.InvokerType == EventInvokerType.Card)
			{
				TutorialUtility.ShowTutorial (TutorialType.Card);
				boardBackground.AddCssClass ("backgroundBoard");
				divNext.AddCssClass ("board");
			}
			else
			{
				boardBackground.RemoveCssClass ("backgroundBoard");
				divNext.RemoveCssClass ("board");
			}

			divBackground.AddCssClass ("enable");

			divNext.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;

			string thumb = MessageCommandConsumer.GetThumbnail();
			if (!string.IsNullOrEmpty(thumb))
			{
				thumbnail.Source = thumb;
				divIcon.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
			}
			else{
				divIcon.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
			}

			_showingText = _viewModel.GetNextChunk(true);
			_totalText = _showingText;
			ShowText ();

			_viewModel.ShowOperateWaitingMessageIfOther ();
			OnChangedProcessMode(_showingText);
		}

		/// <summary>
		/// Gets or sets the message command consumer.
		/// </summary>
		/// <value>The message command consumer.</value>
		public IMessageCommandConsumer MessageCommandConsumer { get; set; }

		/// <summary>
		/// Breaks the message.
		/// </summary>
		public void Break()
		{
			// Stopping the timer first keeps a pending delay from calling OnElapsed after the
			// break.
			StopAutoTimer();
			_viewModel.ReadToEnd ();

			Hide ();

			if (_inputWindow != null)
			{
				_inputWindow.Close ();
				_inputWindow = null;
			}
		}

		/// <summary>
		/// Enables the next button.
		/// </summary>
		public void EnableNextButton ()
		{
			divNext.RemoveCssClass ("auto");
		}
			
		/// <summary>
		/// Stops the auto timer.
		/// </summary>
		public void StopAutoTimer ()
		{
			divNext.RemoveCssClass("auto");
			_autoId = "";
		}

		/// <summary>
		/// Starts the auto timer.
		/// </summary>
		/// <param name="spanTime">Span time.</param>
		public void StartAutoTimer (int spanTime)
		{
			divNext.AddCssClass ("auto");
			// Each start gets a fresh id, so stopping or restarting makes earlier delays stale.
			string id = Guid.NewGuid ().ToString ();
			_autoId = id;

			UserDataManager.AsyncContext
				.Delay (TimeSpan.FromMilliseconds (spanTime))
				.ContinueWith ((p)=>
					{
						// Runs after the delay; a changed id means the timer was stopped or
						// restarted in the meantime.
						if (_autoId == id)
							OnElapsed ();
					});
		}

		/// <summary>
		/// Ons the elapsed.
		/// </summary>
		private void OnElapsed ()
		{
			// Advances only while the main event is still in message mode on this same command, so
			// a late timer cannot advance a different message.
			if (!UserDataManager.EventManager.HasMainEvent)
				return;
			if (UserDataManager.EventManager.EventProcessMode ==  EventProcessMode.Message &&
				UserDataManager.EventManager.CurrentEventInvoker.CurrentCommand.Id == MessageCommandConsumer.MessageCommand.Id)
				GoNext ();
		}

		/// <summary>
		/// Passes the shown text to the view model when the process mode changes.
		/// </summary>
		public void OnChangedProcessMode(string textAmount)
		{
			_viewModel.OnChangedProcessMode(textAmount);
		}

		/// <summary>
		/// Gets the top.
		/// </summary>
		/// <value>The top.</value>
		public override double Top
		{
			// Top is 52% of the screen height; a 1000-high screen gives 520.
			get{ return Screen.Height * 0.52; }
		}

		/// <summary>
		/// Gets the width of the window.
		/// </summary>
		/// <value>The width of the window.</value>
		public override double WindowWidth
		{
			get{ return 840; }
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		void InitializeComponent()
		{
			container = FindElement("container");
			boardBackground = FindElement("boardBackground");
			divBackground = FindElement("divBackground");
			divEventType = FindElement("divEventType");
			divIcon = FindElement("divIcon");
			thumbnail = FindElement<Image>("thumbnail");
			divContent = FindElement("divContent");
			divNext = FindElement("divNext");
		}
	}
}
