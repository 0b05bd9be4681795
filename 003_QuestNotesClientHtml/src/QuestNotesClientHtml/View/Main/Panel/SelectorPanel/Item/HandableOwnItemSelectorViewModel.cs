/*
 * Keeps the owned items that the base filter accepts and whose item type is not Head, Body, Foot
 * or Accessory.
 */
using System;
using QuestNotesCommon;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;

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

					// Every other ItemType falls through the switch and is accepted; a base
					// rejection has already returned false above.
					var itemType = p.Item.ItemType;
					switch (itemType)
					{
						case ItemType.Head:
						case ItemType.Body:
						case ItemType.Foot:
						case ItemType.Accessory:
							return false;
					}

					return true;
				};
			}
		}
	}
}
