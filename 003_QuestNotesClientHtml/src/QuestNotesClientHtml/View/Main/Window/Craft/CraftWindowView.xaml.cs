/*
 * Crafting window in which the user picks a recipe and material items through selector panels and
 * then crafts. The edit button and the script-called EditMaterial each open an ItemSelectorView in
 * the shared PanelContainer, tracked in _selector so it can be closed when the window unloads.
 * Picking a recipe removes it from the character's items and hands it to the view model. Picking a
 * material returns any item the slot held, removes the new one and syncs the view model's material
 * list. Cancel calls the view model's Cancel before closing, and OK closes once Craft's task
 * continues.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.ViewModel;
using System;

namespace QuestNotesClientHtml.View.Main.Window.Craft
{
	public partial class CraftWindowView : WindowViewBase
	{
		/// <summary>
		/// Only the latest selector is tracked; each open replaces it and selector_Unloaded clears
		/// it.
		/// </summary>
		private HtmlControlBase _selector;
		private CraftWindowViewModel _viewModel;

		public CraftWindowView()
		{
			InitializeComponent();

			_viewModel = new CraftWindowViewModel();
			DataContext = _viewModel;
			buttonEdit.Clicked += ButtonEdit_Clicked;

			buttonOK.Clicked += ButtonOK_Clicked;
			buttonCancel.Clicked += ButtonCancel_Clicked;

			Unloaded += CraftWindowView_Unloaded;
		}

		private void CraftWindowView_Unloaded(object sender, EventArgs e)
		{
			if (_selector != null)
			{
				PanelContainer.Instance.Close(_selector);
			}
		}

		[ScriptCallable(typeof(ScriptCaller<CraftWindowView, int>))]
		public void EditMaterial(int index)
		{
			// The index, passed from script, picks the material slot to edit.
			var item = _viewModel.MaterialSet[index];

			var selector = new ItemSelectorView();
			selector.ViewModel = new MaterialSelectorViewModel()
			{
				MaterialData = item.Material,
			};

			selector.ItemSelected += (s, e) =>
			{
				// Example: a slot holding item A where the user picks B gives A back to the
				// character's items, removes B, and leaves B in the slot.
				if (item.Item != null)
				{
					UserDataManager.Character.CharacterBase.CharacterItem.Add(item.Item);
				}
				UserDataManager.Character.CharacterBase.CharacterItem.Remove(e.Value);
				item.Item = e.Value;

				// Copies every slot's item into the view model's MaterialItems before the selector
				// closes.
				_viewModel.DataReflect();

				PanelContainer.Instance.Close(selector);
			};

			selector.Unloaded += selector_Unloaded;

			_selector = selector;
			PanelContainer.Instance.Replace(selector);
		}

		private void ButtonEdit_Clicked(object sender, HtmlElementEventArgs e)
		{
			var selector = new ItemSelectorView();
			selector.ViewModel = new RecipeSelectorViewModel();

			selector.ItemSelected += selector_ItemSelected;
			selector.Unloaded += selector_Unloaded;

			_selector = selector;
			PanelContainer.Instance.Replace(selector);
		}

		private void selector_ItemSelected(object sender, QuestNotesCommon.Extend.EventArgs<CharacterItem> e)
		{
			UserDataManager.Character.CharacterBase.CharacterItem.Remove(e.Value);

			_viewModel.SetRecipe(e.Value);

			PanelContainer.Instance.Close(_selector);
		}

		private void selector_Unloaded(object sender, EventArgs e)
		{
			// Ignores selectors that were already replaced, so the current one stays tracked.
			if (_selector == sender)
			{
				_selector = null;
			}
		}

		private void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
		{
			_viewModel.Cancel();

			Window.Close();
		}

		private void ButtonOK_Clicked(object sender, HtmlElementEventArgs e)
		{
			// The window closes in the continuation of Craft's task, not when the button is
			// clicked.
			_viewModel.Craft().ContinueWithIfOnDispatcher(_ =>
			{
				Window.Close();
			});
		}

		public override double WindowWidth
		{
			get { return 600; }
		}
	}
}
