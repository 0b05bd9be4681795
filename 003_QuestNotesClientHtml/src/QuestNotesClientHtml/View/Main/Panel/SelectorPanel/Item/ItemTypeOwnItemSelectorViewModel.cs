/*
 * Limits owned items to the single ItemType held in the ItemType property, applied after the base
 * filter.
 */
using System;
using QuestNotesCommon;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item
{
	public class ItemTypeOwnItemSelectorViewModel : OwnItemSelectorViewModel
	{
		public ItemType ItemType { get; set;}

		protected override Predicate<CharacterItem> Filter
		{
			get
			{
				return p =>
				{
					// ItemType is read each time the predicate runs, so set it before Load. A base
					// rejection short-circuits to false.
					return base.Filter(p) ? p.Item.ItemType == this.ItemType : false;
				};
			}
		}
	}
}
