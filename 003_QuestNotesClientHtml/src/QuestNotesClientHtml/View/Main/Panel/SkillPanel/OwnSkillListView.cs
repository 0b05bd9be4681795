/*
 * Lists the character's skills; LevelUpAt, called from script with a row index, opens a skill
 * level-up window for the skill at that index in the view model's Items. One window is tracked in
 * a static field: opening another closes the previous one, and the field is cleared when that
 * window or the list unloads.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.ViewModel;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.SkillPanel
{
	public class OwnSkillListView : DetailListView
	{
		private static WindowView<SkillLevelUpWindowView> _currentLevelUpWindowView;

		private ListView listView;

		private HtmlElement thumbnailCover;

		public OwnSkillListView()
		{
			InitializeComponent();

			Unloaded += OwnSkillListView_Unloaded;
		}

		private void OwnSkillListView_Unloaded(object sender, EventArgs e)
		{
			_currentLevelUpWindowView = null;
		}

		[ScriptCallable(typeof(ScriptCaller<OwnSkillListView, int>))]
		public void LevelUpAt(int index)
		{
			if (_currentLevelUpWindowView != null)
			{
				_currentLevelUpWindowView.Close();
			}

			// Requires DataContext to be a SelectorViewModelBase<CharacterSkill> and the index to
			// lie within Items.
			var entity = (this.DataContext as SelectorViewModelBase<CharacterSkill>).Items[index];

			var window = new WindowView<SkillLevelUpWindowView>();
			window.WindowContent.SetCharacterSkill(entity);
			window.Unloaded += window_Unloaded;
			window.Show();

			_currentLevelUpWindowView = window;
		}

		private void window_Unloaded(object sender, EventArgs e)
		{
			// Clears only when the unloading window is still the tracked one, so a replaced window
			// that unloads later leaves the newer window tracked.
			if (_currentLevelUpWindowView == sender)
			{
				_currentLevelUpWindowView = null;
			}
		}

		private void InitializeComponent()
		{
			listView = FindElement<ListView>("listView");
			thumbnailCover = FindElement("thumbnailCover");
		}
	}
}
