using System;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Skill;
using QuestNotesCommon.Command;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Window.Message
{
	/// <summary>
	/// Message selector view.
	/// </summary>
	public class MessageSelectorView : HtmlControlBase
	{
		/// <summary>
		/// The ok clicked.
		/// </summary>
		public event EventHandler<EventArgs<IDetailData>> OKClicked;

		/// <summary>
		/// Holds the selector panel that is currently open, or null when none is.
		/// buttonEdit_Clicked uses it to avoid opening a second one.
		/// </summary>
		private HtmlControlBase _selector;

		private HtmlElement container;

		private HtmlElement divSelectedItem;

		private Image icon;

		private HtmlElement divItemName;

		private HtmlElement buttonEdit;

		private Button buttonOK;

		public ITargetSelector TargetSelector { get; set; }

		/// <summary>
		/// Gets or sets the type of the input data.
		/// </summary>
		/// <value>The type of the input data.</value>
		public InputDataType InputDataType { get; set; }

		/// <summary>
		/// This may be set from outside before OK is clicked. Choosing an item in a selector
		/// overwrites it.
		/// </summary>
		public IDetailData DetailData { get; set; }

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="QuestNotesClientHtml.View.Main.Window.Message.MessageSelectorView"/> class.
		/// </summary>
		public MessageSelectorView()
		{
			InitializeComponent();
			buttonEdit.Clicked += buttonEdit_Clicked;
			buttonOK.Clicked += buttonOK_Clicked;
			Loaded += MessageSelectorView_Loaded;
			Unloaded += MessageSelectorView_Unloaded;
		}

		/// <summary>
		/// Messages the selector view unloaded.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void MessageSelectorView_Unloaded (object sender, EventArgs e)
		{
			if (_selector != null)
				PanelContainer.Instance.Close(_selector);
		}

		/// <summary>
		/// Messages the selector view loaded.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void MessageSelectorView_Loaded (object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Buttons the ok_ clicked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
		{
			// The event is raised with the current DetailData, which is null if nothing was set or
			// chosen.
			OnOKClicked(new EventArgs<IDetailData>(DetailData));
		}

		/// <summary>
		/// Raises the ok clicked event.
		/// </summary>
		/// <param name="e">E.</param>
		protected virtual void OnOKClicked(EventArgs<IDetailData> e)
		{
			if (OKClicked != null)
				OKClicked(this, e);
		}

		/// <summary>
		/// Buttons the edit_ clicked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void buttonEdit_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Only one selector can be open at a time, so a click is ignored while one is showing.
			if (_selector != null)
				return;
			// Any InputDataType other than Skill, Item or Character opens nothing.
			if (InputDataType == QuestNotesCommon.Command.InputDataType.Skill)
			{
				var s = new SkillSelectorView();
				s.ViewModel = new OwnSkillSelectorViewModel();
				s.ItemSelected += selector_ItemSelected;
				ShowPanel(s);
			}
			else if (InputDataType == QuestNotesCommon.Command.InputDataType.Item)
			{
				var s = new ItemSelectorView();
				s.ViewModel = new OwnItemSelectorViewModel();
				s.ItemSelected += selector_ItemSelected;
				ShowPanel(s);
			}
			else if (InputDataType == QuestNotesCommon.Command.InputDataType.Character)
			{
				var s = new CharacterSelectorView();
				// The character list is narrowed by the TargetSelector passed in from outside.
				s.ViewModel = new TargetCharacterSelectorViewModel{ TargetSelector = this.TargetSelector };
				s.ItemSelected += selector_ItemSelected;
				ShowPanel(s);
			}
		}

		/// <summary>
		/// Shows the panel.
		/// </summary>
		/// <param name="selector">Selector.</param>
		private void ShowPanel(HtmlControlBase selector)
		{
			_selector = selector;
			selector.Unloaded += selector_Unloaded;
			PanelContainer.Instance.Replace(selector);
		}

		/// <summary>
		/// Selector_s the unloaded.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void selector_Unloaded(object sender, EventArgs e)
		{
			// The field is cleared without comparing against the sender, because only one selector
			// can exist at a time.
			_selector = null;
		}

		/// <summary>
		/// Selectors the item selected.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void selector_ItemSelected(object sender, EventArgs<Character> e)
		{
			// There are three overloads because each selector raises ItemSelected with its own
			// entity type. All three do the same work.
			DetailData = e.Value;
			SetData();
			// Closing the panel raises Unloaded, and that clears _selector.
			PanelContainer.Instance.Close(_selector);
		}

		/// <summary>
		/// Selector_s the item selected.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void selector_ItemSelected(object sender, EventArgs<CharacterItem> e)
		{
			DetailData = e.Value;
			SetData();
			PanelContainer.Instance.Close(_selector);
		}

		/// <summary>
		/// Selector_s the item selected.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void selector_ItemSelected(object sender, EventArgs<CharacterSkill> e)
		{
			DetailData = e.Value;
			SetData();
			PanelContainer.Instance.Close(_selector);
		}

		/// <summary>
		/// Sets the data.
		/// </summary>
		private void SetData()
		{
			divItemName.Text = DetailData.Name;
			// When there is no thumbnail, the icon keeps whatever image it showed before.
			if (DetailData.ThumbnailImageUri != null)
				icon.Source = DetailData.ThumbnailImageUri.ToUrlString();
		}

		public bool IsEnabled { get; set; }

		/// <summary>
		/// Initializes the component.
		/// </summary>
		void InitializeComponent()
		{
			container = FindElement("container");
			divSelectedItem = FindElement("divSelectedItem");
			icon = FindElement<Image>("icon");
			divItemName = FindElement("divItemName");
			buttonEdit = FindElement("buttonEdit");
			buttonOK = FindElement<Button>("buttonOK");
		}
	}
}
