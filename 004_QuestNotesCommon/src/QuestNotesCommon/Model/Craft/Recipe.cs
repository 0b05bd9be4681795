/*
 * Models a crafting recipe as a target item id, an ordered list of material requirements, a
 * percentage and a cost. Validate pairs supplied items with materials by position, and each
 * material subclass decides a match either by a material-type effect or by an exact item id.
 * Display text looks item names up through the item container, showing a placeholder until a load
 * has finished. The XmlInclude attributes let the abstract material type serialize as either
 * subclass.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Craft
{
	[Bridge.Reflectable(Inherits = true)]
	public class RecipeData
	{
		public string ItemId { get; set; }
		public List<MaterialDataBase> Materials { get; set; }

		public double Percentage { get; set; }
		public int Cost { get; set; }

		public RecipeData()
		{
			this.Materials = new List<MaterialDataBase>();
		}

		public override string ToString()
		{
			var materialText = string.Join(",", this.Materials.Select(p => p.ToString()));
			var result = string.Format("[レシピ:{0}]{1}", "(loading...)", materialText);

			// The task's result is read only if it has already completed, so ToString never
			// blocks; an early call shows "(loading...)" and a later call may show the name.
			var itemNameTask = DataContainerManager.ItemContainer.GetOrLoadAsync(this.ItemId);
			if (itemNameTask.IsCompleted)
			{
				result = string.Format("[レシピ:{0}]{1}", itemNameTask.Result.Name, materialText);
			}

			result += "　費用: " + this.Cost;
			return result;
		}

		/// <summary>
		/// Matching is positional: materialItems[i] is checked only against Materials[i]. The
		/// counts must be equal, so 2 materials with 3 items gives false, while two empty lists
		/// give true.
		/// </summary>
		public bool Validate(IList<CharacterItem> materialItems)
		{
			if (materialItems.Count != this.Materials.Count)
			{
				//個数が違う
				return false;
			}

			for (int i = 0; i < this.Materials.Count; i++)
			{
				var material = this.Materials[i];
				var item = materialItems[i];

				if (item == null)
				{
					//アイテムがnull
					return false;
				}

				if (!material.IsMatch(item))
				{
					//一致しない
					return false;
				}
			}

			return true;

		}

	}

	public class TypeMaterialData : MaterialDataBase
	{
		public MaterialType MaterialType { get; set; }

		public override bool IsMatch(CharacterItem item)
		{
			// An item matches if any of its effects resolves to a MaterialEffect with the same
			// MaterialType, so an item with no effects never matches.
			return item.EffectList
				.Select(p => p.GetEffect())
				.OfType<MaterialEffect>()
				.Any(p => p.MaterialType == this.MaterialType);
		}

		public override string ToString()
		{
			return string.Format("({0}素材)", LabelAttribute.GetText(this.MaterialType));
		}
	}

	public class ItemIdMaterialData : MaterialDataBase
	{
		public string ItemId { get; set; }

		public override bool IsMatch(CharacterItem item)
		{
			return item.Item.Id == this.ItemId;
		}

		public override string ToString()
		{
			// With no container set, the text is empty instead of the lookup being attempted.
			if (DataContainerManager.ItemContainer == null)
			{
				return "";
			}

			var itemTask = DataContainerManager.ItemContainer.GetOrLoadAsync(this.ItemId);
			if (itemTask.IsCompleted)
			{
				return itemTask.Result.Name;
			}
			return "loading...";
		}
	}

	[XmlInclude(typeof(TypeMaterialData))]
	[XmlInclude(typeof(ItemIdMaterialData))]
	public abstract class MaterialDataBase
	{
		public abstract bool IsMatch(CharacterItem item);

		/// <summary>
		/// Header exposes ToString for binding, so the shown text is the subclass text, including
		/// its loading placeholder.
		/// </summary>
		[PhoneGapSharpCore.Json.Bindable]
		public string Header
		{
			get
			{
				return this.ToString();
			}
		}
	}
}
