/*
 * Shows the character's items, filtered by the category checkboxes of an
 * ItemPanelSelectorViewModel that the view creates and sets as its own data context. The list
 * reloads through the view model's Load on Loaded, on a data context change and on every
 * ItemTimingChanged from a toggled category. The use and detail buttons act on the list's selected
 * CharacterItem, and both log a message instead when nothing suitable is selected.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.ItemPanel
{
    public class ItemView : HtmlControlBase
    {
        ItemPanelSelectorViewModel _viewModel;

        CheckBox checkboxConsumable;
        CheckBox checkboxWeapon;
        CheckBox checkboxProtection;
        CheckBox checkboxOther;
        DetailListView listView;
        Button buttonDetail;
        HtmlElement buttonUse;

        public ItemView()
        {
            this.InitializeComponent();
            this._viewModel = new ItemPanelSelectorViewModel();
            this._viewModel.ItemTimingChanged += this._viewModel_ItemTimingChanged;
            this.DataContext = this._viewModel;

            this.buttonDetail.Clicked += this.buttonDetail_Clicked;
            this.buttonUse.Clicked += this.buttonUse_Clicked;
            this.DataContextChanged += this.ItemView_DataContextChanged;
            this.Loaded += this.ItemView_Loaded;
        }

        void ItemView_Loaded(object sender, EventArgs e)
        {
            this._viewModel.Load();
        }

        void _viewModel_ItemTimingChanged(object sender, EventArgs e)
        {
            this._viewModel.Load();
        }

        void ItemView_DataContextChanged(object sender, EventArgs e)
        {
            this._viewModel.Load();
        }

        void buttonUse_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The cast gives null both for no selection and for a selection that is not a
            // CharacterItem, and both cases fall to the message branch.
            var characterItem = this.listView.SelectedItem as CharacterItem;
            if (characterItem != null)
            {
                // Invoke gets the character id plus AddAction and SelectedActionDataForReaction
                // from the tactics view model. The layout root is fetched through the client-side
                // UserDataManager, a different class from the QuestNotesCommon one that supplies
                // the character.
                characterItem.Invoke(
                    UserDataManager.Character.Id,
                    QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().TacticsView.ViewModel.AddAction,
                    QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().TacticsView.ViewModel.SelectedActionDataForReaction);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("選択してください。");
            }

        }

        void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
        {
            var characterItem = this.listView.SelectedItem as CharacterItem;
            if (characterItem != null)
            {
                DetailView.Show(characterItem);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。");
            }
        }

        private void InitializeComponent()
        {
            this.checkboxConsumable = this.FindElement<CheckBox>("checkboxConsumable");
            this.checkboxWeapon = this.FindElement<CheckBox>("checkboxWeapon");
            this.checkboxProtection = this.FindElement<CheckBox>("checkboxProtection");
            this.checkboxOther = this.FindElement<CheckBox>("checkboxOther");
            this.listView = this.FindControl<DetailListView>("listView");
            this.buttonDetail = this.FindElement<Button>("buttonDetail");
            this.buttonUse = this.FindElement("buttonUse");
        }
    }
}
