/*
 * Selector for the character's items. It copies optional display settings from its view model onto
 * the list before the base loading runs, and it loads the shared SelectorView markup from this
 * namespace.
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public class ItemSelectorView : SelectorView<QuestNotesCommon.Model.Entity.CharacterItem>
	{
		public override void OnLoading()
		{
			var listView = FindControl<DetailListView>("listView");

			// Each setting is copied only when it is non-empty, so the list keeps its own value
			// whenever the view model leaves a setting null or empty.
			if (!string.IsNullOrEmpty(this.ViewModel.BindType))
			{
				listView.BindType = this.ViewModel.BindType;
			}

			if (!string.IsNullOrEmpty(this.ViewModel.OptionPropertyName))
			{
				listView.OptionPropertyName = this.ViewModel.OptionPropertyName;
			}

			if (!string.IsNullOrEmpty(this.ViewModel.OptionText))
			{
				listView.OptionText = this.ViewModel.OptionText;
			}
			
			// The settings are applied before base.OnLoading so they are already in place when the
			// base loading runs.
			base.OnLoading();
		}

		public override string SourcePath
		{
			get { return GetType().Namespace + ".SelectorView.cshtml"; }
		}

	}
}
