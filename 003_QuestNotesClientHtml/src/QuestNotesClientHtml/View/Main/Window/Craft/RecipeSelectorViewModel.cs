/*
 * Narrows the owned-item selector to items that pass the base filter and carry at least one effect
 * whose ClientEffectType is RecipeItem.
 */
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using System;
using System.Linq;

namespace QuestNotesClientHtml.View.Main.Window.Craft
{
	public class RecipeSelectorViewModel : OwnItemSelectorViewModel
	{
		protected override Predicate<CharacterItem> Filter
		{
			get
			{
				return item =>
				{
					if (base.Filter(item) == false)
						return false;

					// ベースアイテムがレシピアイテムであるか
					return item.EffectList.Where(p =>
						p.ClientEffectType == EffectType.RecipeItem
					).FirstOrDefault() != null;
				};
			}
		}
	}
}
