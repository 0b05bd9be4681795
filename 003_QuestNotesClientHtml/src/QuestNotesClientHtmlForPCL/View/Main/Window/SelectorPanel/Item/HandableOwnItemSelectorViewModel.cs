using System;
using QuestNotesCommon;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Util;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item
{
	public class HandableOwnItemSelectorViewModel : OwnItemSelectorViewModel
	{
		protected override Predicate<CharacterItem> Filter
		{
			get
			{
				return p =>
				{
					if (!base.Filter(p))
					{
						return false;
					}

					var itemType = p.Item.ItemType;
					switch (itemType)
					{
						case ItemType.Armor:
						case ItemType.Weapons:
						case ItemType.Ring:
						case ItemType.SubOfWeapons:
							return false;
					}

					return true;
				};
			}
		}
	}
}
