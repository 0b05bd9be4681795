/*
 * Hosts the main menu panels inside a PanelContainer, creating one instance of each menu view up
 * front and switching between them by menu index. ShowMainPanel works as a toggle: choosing the
 * index already shown, or null, closes the container; any other index shows that menu's tutorial
 * and replaces the container content. A default panel is also tracked: whenever the container
 * reports a closed panel, DefaultPanel is opened again, unless it was the panel last popped or
 * IsEnableDefaultPanel is false. Setting DefaultPanel raises DefaultPanelChanged with the new
 * value.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Panel.CharacterPanel;
using QuestNotesClientHtml.View.Main.Panel.CommunityPanel;
using QuestNotesClientHtml.View.Main.Panel.ConfigPanel;
using QuestNotesClientHtml.View.Main.Panel.ItemPanel;
using QuestNotesClientHtml.View.Main.Panel.MailPanel;
using QuestNotesClientHtml.View.Main.Panel.SkillPanel;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;
using System;

namespace QuestNotesClientHtml.View.Main.Panel
{
	public class MainPanelView : HtmlControlBase
	{
		/// <summary>
		/// Menu index currently shown, or null; ShowMainPanel compares against it to detect a
		/// repeated choice.
		/// </summary>
		private int? _currentIndex;

		private HtmlControlBase _defaultPanel;

		/// <summary>
		/// Last panel reported by PanelPoped; checked on close so that popping the default panel
		/// itself does not reopen it at once.
		/// </summary>
		private HtmlControlBase _lastPopedPanel;

		private PanelContainer panelContainer;

		private HtmlElement container;

		public event EventHandler<EventArgs<HtmlControlBase>> DefaultPanelChanged;

		protected void OnDefaultPanelChanged()
		{
			if (DefaultPanelChanged != null)
			{
				DefaultPanelChanged(this, new EventArgs<HtmlControlBase>(DefaultPanel));
			}
		}

		public PanelContainer PanelContainer
		{
			get { return panelContainer; }
		}

		public HtmlControlBase DefaultPanel
		{
			get { return _defaultPanel; }
			set
			{
				_defaultPanel = value;
				OnDefaultPanelChanged();
			}
		}

		public CharacterView CharacterView { get; set; }


		public SkillView SkillView { get; set; }

		public CommunityView CommunityView { get; set; }

		public ConfigView ConfigView { get; set; }

		public ItemView ItemView { get; set; }

		public MailView MailView { get; set; }

		/// <summary>
		/// True from the constructor; when false, closing a panel leaves the container empty
		/// instead of showing DefaultPanel.
		/// </summary>
		public bool IsEnableDefaultPanel { get; set; }

		public MainPanelView()
		{
			InitializeComponent();

			IsEnableDefaultPanel = true;

			ItemView = new ItemView();
			ConfigView = new ConfigView();
			CommunityView = new CommunityView();
			CharacterView = new CharacterView();
			SkillView = new SkillView();
			MailView = new MailView();

			panelContainer.PanelClosed += panelContainer_PanelClosed;
			panelContainer.PanelPoped += panelContainer_PanelPoped;
		}

		private void panelContainer_PanelPoped(object sender, EventArgs<HtmlControlBase> e)
		{
			_lastPopedPanel = e.Value;
		}

		private void panelContainer_PanelClosed(object sender, HtmlElementEventArgs e)
		{
			// 最後に表示したビューを、デフォルトビューが一気に覆ってしまう。
			if (DefaultPanel != null && _lastPopedPanel != DefaultPanel && IsEnableDefaultPanel)
			{
				panelContainer.Open(DefaultPanel);
			}
		}

		public void ShowDefaultPanel()
		{
			if (DefaultPanel != null)
			{
				panelContainer.Open(DefaultPanel);
			}
		}

		public void Close()
		{
			// With the index cleared, the next ShowMainPanel call with a number opens that menu
			// instead of toggling it closed.
			_currentIndex = null;
			panelContainer.Close();
		}

		public void ShowMainPanel(int? menuIndex)
		{
			// 同じメニューインデックスの場合は
			// パネルを閉じる。
			if (_currentIndex == menuIndex || menuIndex == null)
			{
				// Example: with menu 3 shown, ShowMainPanel(3) keeps 3 and closes; a further
				// ShowMainPanel(3) matches again and closes again, while ShowMainPanel(null)
				// stores null so a later 3 opens.
				_currentIndex = menuIndex;
				panelContainer.Close();
				return;
			}

			// An index outside 1 to 6 is still stored as current but switches no view.
			_currentIndex = menuIndex;

			// ビューを切り替える
			if (menuIndex == 1)
			{
				TutorialUtility.ShowTutorial(TutorialType.CharacterCommon);
				panelContainer.Replace(CharacterView);
			}

			if (menuIndex == 2)
			{
				TutorialUtility.ShowTutorial(TutorialType.Item);
				panelContainer.Replace(ItemView);
			}

			if (menuIndex == 3)
			{
				TutorialUtility.ShowTutorial(TutorialType.Skill);
				panelContainer.Replace(SkillView);
			}


			if (menuIndex == 4)
			{
				TutorialUtility.ShowTutorial(TutorialType.Community);
				panelContainer.Replace(CommunityView);
			}

			if (menuIndex == 5)
			{
				TutorialUtility.ShowTutorial(TutorialType.Mail);
				panelContainer.Replace(MailView);
			}


			if (menuIndex == 6)
			{
				TutorialUtility.ShowTutorial(TutorialType.Config);
				panelContainer.Replace(ConfigView);
			}
		}

		private void InitializeComponent()
		{
			panelContainer = FindControl<PanelContainer>("panelContainer");
			container = FindElement("container");
		}
	}
}
