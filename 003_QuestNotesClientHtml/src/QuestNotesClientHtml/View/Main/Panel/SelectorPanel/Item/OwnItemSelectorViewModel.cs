/*
 * Lists the current character's items for selection, skipping items marked for temporary deletion.
 * Load binds Items to the character's item collection through the virtual Filter, which subclasses
 * extend, then fills Items ordered by Item.Type. Add places a new item before the first existing
 * item of the same type, so items stay grouped by type.
 */
using System;
using System.Linq;
using QuestNotesCommon;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item
{
	public class OwnItemSelectorViewModel : SelectorViewModelBase<CharacterItem>
	{
		protected virtual Predicate<CharacterItem> Filter
		{
			get
			{
				return p =>
				{
					if (p.IsTempDelete)
					{
						return false;
					}

					return true;
				};
			}
		}

		protected override void Add(CharacterItem item)
		{
			// Example: with Items of types [1,1,2], a new type-2 item is inserted at index 2,
			// ahead of the existing type-2 item. A type-3 item has no match and goes to base.Add.
			var filteredItems = this.Items.Where(p => p.Item.Type == item.Item.Type);

			CharacterItem target = filteredItems.FirstOrDefault();

			if (target != null)
			{
				var index = this.Items.IndexOf(target);
				this.Items.Insert(index, item);
			}
			else
			{
				base.Add(item);
			}
		}

		public override Task Load()
		{
			// Clearing first keeps repeated Load calls from duplicating entries.
			this.Items.Clear();

			// The same Filter instance is given both to BindCollection and to the initial fill
			// below.
			this.BindCollection(UserDataManager.Character.CharacterBase.CharacterItem,this.Filter);

			var orderdItems = UserDataManager.Character.CharacterBase.CharacterItem.OrderBy(p => p.Item.Type);

			foreach (var item in orderdItems.Where(p => this.Filter(p)))
			{
				this.Items.Add(item);
			}

			// All the work is synchronous, and null is returned instead of a task.
			return null;
		}

		public override string SelectButtonText
		{
			get { return "選択"; }
		}
	}
}
