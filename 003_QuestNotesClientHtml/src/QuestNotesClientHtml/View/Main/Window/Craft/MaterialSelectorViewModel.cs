/*
 * Narrows the owned-item selector to items that MaterialData matches and that pass the base
 * filter; MaterialData must be set before filtering runs.
 */
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
using QuestNotesCommon.Model.Craft;
using QuestNotesCommon.Model.Entity;
using System;

namespace QuestNotesClientHtml.View.Main.Window.Craft
{
	public class MaterialSelectorViewModel : OwnItemSelectorViewModel
	{
		public MaterialDataBase MaterialData
		{
			get;
			set;
		}

		protected override Predicate<CharacterItem> Filter
		{
			get
			{
				return item =>
				{
					return MaterialData.IsMatch(item) && base.Filter(item);
				};
			}
		}
	}
}
