/*
 * Narrows the owned-item selection further by dropping items whose Id appears in ExcludedIds, on
 * top of every rule in the base filter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QuestNotesCommon;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item
{
	public class ExcludedOwnItemSelectorViewModel : OwnItemSelectorViewModel
	{
		public HashSet<string> ExcludedIds { get; set; }

		public ExcludedOwnItemSelectorViewModel()
			:base()
		{
			this.ExcludedIds = new HashSet<string>();
		}

		protected override Predicate<CharacterItem> Filter
		{
			get
			{
				return p =>
				{
					// Both tests must pass, so a listed Id is rejected even when the base filter
					// accepts the item. The set is read on each call, so later changes to
					// ExcludedIds apply to later checks.
					return !this.ExcludedIds.Contains(p.Id) && base.Filter(p);							
				};
			}
		}
	}
}
