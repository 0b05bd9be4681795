/*
 * Shows a check dialog for one CheckCommandConsumer and carries it from input to result. The
 * static Show stores the consumer on the shared Instance, and Refresh fills the panel from the
 * consumer's command: message, status, the player and target character views or a target number,
 * the skill and the button states. OK locks the input, opens a waiting window and sends the will
 * count, while Cancel hides the dialog and cancels. ShowResult or ShowResultParty later closes the
 * waiting window and opens a result window. When that result window unloads, the dialog hides and
 * the consumer's InvokeEvent runs.
 */
using System;
using System.Linq;
using QuestNotesCommon.View;
using QuestNotesClientHtml.Command;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command.Check;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesClientHtml.View.Main.Panel.TacticsPanel;

namespace QuestNotesClientHtml.View.Main.Window.Check
{
	public class CheckWindowView : WindowViewBase, ICheckViewer
	{
		#region Properties

		public CheckCommandConsumer CheckCommandConsumer { get; set; }

		#endregion


		#region Constructors

		public CheckWindowView()
		{
			InitializeComponent();
			// The static Show and characterView_Loaded reach the dialog only through Instance, so
			// the most recently constructed view is the one they use.
			Instance = this;
			
			buttonOK.Clicked += buttonOK_Clicked;
			buttonCancel.Clicked += buttonCancel_Clicked;
		}

		void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Hiding first clears the content and closes any waiting window before the consumer
			// handles the cancel.
			Hide();
			CheckCommandConsumer.Cancel();
		}

		private void Hide()
		{
			Window.Visibility = Visibility.Hidden;
			Clear();

			CloseWaitingWindow();
		}

		private void CloseWaitingWindow()
		{
			// The null check lets Hide, ShowResult and ShowResultParty each call this whether or
			// not a waiting window is open.
			if (_waitingwindow != null) {
				_waitingwindow.Close();
				_waitingwindow = null;
			}
		}

		void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Input stays locked while the check is pending, so a second send can't happen; only
			// the next Refresh or OnChangedProcessMode enables the buttons again.
			willSettingVew.IsEnable = false;
			buttonOK.IsEnabled = false;
			ShowWaitingWindow();

			// Only the number of selected wills is sent, so three selected wills give
			// SendCheck(3).
			var willCount = willSettingVew.GetWills().Count();

			CheckCommandConsumer.SendCheck(willCount);
		}

		private void ShowWaitingWindow()
		{
			_waitingwindow = new WindowView<WaitingWindowView>();
			// With its cancel button hidden, the waiting window closes only when a result arrives
			// or when Break or Cancel hides the dialog.
			_waitingwindow.WindowContent.CancelButtonVisibility = Visibility.Hidden;
			_waitingwindow.Show();
		}

		#endregion


		#region Publics

		private WindowView<WaitingWindowView> _waitingwindow;

		internal static void Show(CheckCommandConsumer checkCommandConsumer)
		{
			// The consumer has to be stored before Refresh runs, because Refresh reads all of its
			// content from it.
			CheckWindowView.Instance.CheckCommandConsumer = checkCommandConsumer;
			CheckWindowView.Instance.Refresh();
			CheckWindowView.Instance.Window.Visibility = Visibility.Shown;
		}

		public void Refresh()
		{
			this.Title = "Check";

			//check content
			divContent.Text = TextUtility.ReplaceAllSpecialText(CheckCommandConsumer.Command.Message,
				CheckCommandConsumer.Invoker);

			//check status
			spanStatus.Text = LabelAttribute.GetText(CheckCommandConsumer.Command.RefferedStatus);

			// Party checks never show the cancel button, even when the command allows cancelling.
			if (CheckCommandConsumer.Command.IsCancelAllowed && 
				!CheckCommandConsumer.Command.IsPartyCheck) {
				divButtonCancel.Visibility = Visibility.Shown;
			} else {
				divButtonCancel.Visibility = Visibility.Hidden;
				
			}

			//player
			var characterView = new CheckCharacterView();
			characterView.Character = CheckCommandConsumer.Character;
			characterView.Status = this.CheckCommandConsumer.Command.RefferedStatus;
			characterView.SkillId = this.CheckCommandConsumer.ReplacedSkillId;
			// The window's top is adjusted once the player view has loaded, since the view changes
			// the window's height.
			characterView.Loaded += characterView_Loaded;
			Add(characterView, divCharacter);

			// The handicap row starts hidden and is shown only for a character target with a
			// nonzero handicap.
			divHandicap.Visibility = Visibility.Hidden;

			//target
			if (CheckCommandConsumer.TargetCharacter != null) {
				//target character
				divTarget.Visibility = Visibility.Hidden;

				var characterTargetView = new CheckCharacterView();
				characterTargetView.Character = CheckCommandConsumer.TargetCharacter;
				characterTargetView.Status = this.CheckCommandConsumer.Command.OpponentRefferedStatus;
				characterTargetView.SkillId = this.CheckCommandConsumer.ReplacedSkillId; //skill is same with player
				Add(characterTargetView, divTargeetCharacter);

				if (CheckCommandConsumer.Handicap != 0) {
					divHandicap.Visibility = Visibility.Shown;
					spanHandicap.Text = CheckCommandConsumer.Handicap.GetSignedValueString();
				}
			} else {
				//number target
				divTarget.Visibility = Visibility.Shown;
				// Without a target character, the check is against a number, and
				// ReplacedTargetValue is shown instead.
				spanTarget.Text = CheckCommandConsumer.ReplacedTargetValue.ToString();
			}

			//skill
			if (string.IsNullOrEmpty(CheckCommandConsumer.ReplacedSkillId)) {
				spanSkillColumn.Visibility = Visibility.Hidden;
			} else {
				spanSkillColumn.Visibility = Visibility.Shown;
				// The skill name arrives asynchronously and is filled in by SetSkill.
				UserDataManager.QuestNotesClient.GetSkillAsync(CheckCommandConsumer.ReplacedSkillId, new Action<Skill>(SetSkill));
			}

			//button
			if (CheckCommandConsumer.IsOperatable()) {
				willSettingVew.IsEnable = true;
				buttonOK.IsEnabled = true;
				buttonCancel.IsEnabled = true;
			} else {
				willSettingVew.IsEnable = false;
				buttonOK.IsEnabled = false;
				buttonCancel.IsEnabled = false;
			}

			TutorialUtility.ShowTutorial(TutorialType.Check);
		}


		static void characterView_Loaded(object sender, EventArgs e)
		{
			//adjust place
			CheckWindowView.Instance.Window.AdjustTop();
		}


		void SetSkill(Skill data)
		{
			// A null skill leaves spanSkill's current text unchanged.
			if (data != null) {
				spanSkill.Text = data.Name;
			}
		}


		public static CheckWindowView Instance { get; set; }


		public override double WindowWidth
		{
			get { return 600; }
		}

		#endregion


		#region Method

		public void Break()
		{
			Hide();
		}

		public void ShowResultParty()
		{
			CloseWaitingWindow();

			var window = new WindowView<CheckResultWindowView>();
			window.WindowContent.CheckCommandConsumer = CheckCommandConsumer;
			window.Unloaded += window_Unloaded;
			window.Show();
		}

		/// <summary>
		/// checkResultTarget defaults to null when no opposing result is given.
		/// </summary>
		public void ShowResult(CheckResult checkResult, CheckResult checkResultTarget = null)
		{
			CloseWaitingWindow();

			//play
			var window = new WindowView<CheckResultPersonalWindowView>();
			window.WindowContent.Result = checkResult;
			window.WindowContent.ResultTarget = checkResultTarget;
			window.WindowContent.CheckCommandConsumerBase = CheckCommandConsumer;
			window.Unloaded += window_Unloaded;
			window.Show();
		}

		/// <summary>
		/// Both result window types share this handler, so closing either one hides the dialog and
		/// then continues the event through InvokeEvent.
		/// </summary>
		private void window_Unloaded(object sender, EventArgs e)
		{
			Hide();

			//call
			CheckCommandConsumer.InvokeEvent();
		}

		public void OnChangedProcessMode()
		{
			// Outside Break mode, both buttons are enabled without checking IsOperatable.
			if (UserDataManager.EventManager.EventProcessMode == EventProcessMode.Break) {
				buttonCancel.IsEnabled = false;
				buttonOK.IsEnabled = false;
			}
			else {
				buttonCancel.IsEnabled = true;
				buttonOK.IsEnabled = true;
			}
		}
		#endregion


		#region Graph

		private HtmlElement container;
		private HtmlElement divContent;
		private HtmlElement spanStatus;
		private HtmlElement spanSkillColumn;
		private HtmlElement spanSkill;
		private HtmlElement divCharacter;
		private HtmlElement divTarget;
		private HtmlElement spanTarget;
		private HtmlElement divHandicap;
		private HtmlElement spanHandicap;
		private HtmlElement divTargeetCharacter;
		private WillSettingVew willSettingVew;
		private HtmlElement divButtonCancel;
		private Button buttonCancel;
		private Button buttonOK;
		
		/// <summary>
		/// Looks up each element by its id; the constructor needs these before it attaches the
		/// button handlers.
		/// </summary>
		private void InitializeComponent()
		{
			container = FindElement("container");
			divContent = FindElement("divContent");
			spanStatus = FindElement("spanStatus");
			spanSkillColumn = FindElement("spanSkillColumn");
			spanSkill = FindElement("spanSkill");
			divCharacter = FindElement("divCharacter");
			divTarget = FindElement("divTarget");
			spanTarget = FindElement("spanTarget");
			divHandicap = FindElement("divHandicap");
			spanHandicap = FindElement("spanHandicap");
			divTargeetCharacter = FindElement("divTargeetCharacter");
			willSettingVew = FindControl<WillSettingVew>("willSettingVew");
			divButtonCancel = FindElement("divButtonCancel");
			buttonCancel = FindElement<Button>("buttonCancel");
			buttonOK = FindElement<Button>("buttonOK");
		}

		#endregion
	}
}
