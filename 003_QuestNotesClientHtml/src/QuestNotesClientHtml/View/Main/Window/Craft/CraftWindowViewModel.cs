/*
 * Adapts CraftViewModel for the window by listening to its own property changes. A change to
 * RecipeData rebuilds MaterialSet with one row per recipe material and updates RecipeName; a
 * change to ResultItem updates ResultName. Each CraftWindowItemModel row holds a material
 * requirement and the chosen item; Header shows the material header until an item is chosen, then
 * the item's name. DataReflect copies the chosen items back into MaterialItems in slot order.
 */
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Model.Craft;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuestNotesClientHtml.View.Main.Window.Craft
{
	public class CraftWindowItemModel : PhoneGapSharpCore.StructuralObjectBase
	{
		private CharacterItem _item;

		private MaterialDataBase _material;


		[Bindable]
		public string Header { get; set; }

		public CharacterItem Item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
				// The value's ActualName is read, so the assigned item must not be null.
				this.Header = value.ActualName;
				RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Header"));
			}
		}

		public MaterialDataBase Material
		{
			get
			{
				return _material;
			}
			set
			{
				_material = value;
				// Assigning a material resets Header to the material's header, replacing any item
				// name.
				this.Header = _material.Header;
				RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Header"));
			}
		}

		public CraftWindowItemModel()
		{
			Header = "";
		}
	}

	public class CraftWindowViewModel : CraftViewModel
	{
		[Bindable]
		public ObservableCollection<CraftWindowItemModel> MaterialSet { get; set; }

		[Bindable]
		public string RecipeName { get; set; }

		[Bindable]
		public string ResultName { get; set; }

		public CraftWindowViewModel()
		{
			MaterialSet = new ObservableCollection<CraftWindowItemModel>();

			// Subscribes to its own notifications, so the derived names follow changes raised by
			// the base class.
			PropertyChanged += CraftWindowViewModel_PropertyChanged;
		}

		private void CraftWindowViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == PhoneGapSharpCore.Capitalize.With("RecipeData"))
			{
				// Every RecipeData change discards the rows, including items already chosen for
				// them.
				MaterialSet.Clear();

				if (RecipeData != null)
				{
					foreach (var material in RecipeData.Materials)
					{
						MaterialSet.Add(new CraftWindowItemModel() { Material = material });
					}

					RecipeName = RecipeItem.ActualName;
				}
				else
				{
					RecipeName = "";
				}

				RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("RecipeName"));
			}


			if (e.PropertyName == PhoneGapSharpCore.Capitalize.With("ResultItem"))
			{
				if (ResultItem != null)
				{
					ResultName = ResultItem.ActualName;
				}
				else
				{
					ResultName = "";
				}

				RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("ResultName"));
			}
		}

		public void DataReflect()
		{
			this.MaterialItems.Clear();

			// Example: three materials with two chosen give MaterialItems three entries, one of
			// them null.
			var items = MaterialSet.Select(p => p.Item);
			foreach (var item in items)
			{
				MaterialItems.Add(item);
			}
		}
	}
}
