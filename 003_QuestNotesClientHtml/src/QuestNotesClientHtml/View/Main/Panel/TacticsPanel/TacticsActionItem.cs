/*
 * Action-list entry that adds a bindable IsOwnTarget flag to the shared tactics item data.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
	public class TacticsActionItem : TacticsItemBase
	{
		[Bindable]
		public bool IsOwnTarget { get; set; }

		public TacticsActionItem(ActionDataBase actionData)
			: base(actionData)
		{
		}

		/// <summary>
		/// Calls the base parameterless constructor, so Wills and ActionData stay null.
		/// </summary>
		public TacticsActionItem()
		{
		}
	}
}
