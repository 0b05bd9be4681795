/*
 * Sell tab of the shop cart. Items move one by one between a selector of the player's own items
 * and the sale list in ShopViewModel.Items. The same object is moved each time, so an item is in
 * only one of the two lists. The sale value shown is half the summed price. ShowPanel must run
 * before Return is used, because Return writes into the selector it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesClientHtml.Extend;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;
using System.Collections.Specialized;

namespace QuestNotesClientHtml.View.Main.Panel.ShopPanel
{
    public class ShopSellView
         : ShopViewBase
    {
        /// <summary>
        /// The selector opened by the latest ShowPanel call. Return puts items back into it.
        /// </summary>
        private ItemSelectorView _currentPanel;

        private HtmlElement spanPrice;

        private Button buttonReturn;

        private DetailListView listView;

        private Button buttonCancel;

        private HtmlElement buttonDeal;

        public ShopSellView()
        {
            this.InitializeComponent();
            // "half" is set on both this list and the selector, so they display prices the same
            // way.
            this.listView.BindType = "half";
            this.listView.OptionPropertyName = "Price";
            this.listView.OptionText = " L";

            this.buttonReturn.Clicked += buttonReturn_Clicked;
            this.buttonDeal.Clicked += this.buttonDeal_Clicked;
            this.buttonCancel.Clicked += buttonCancel_Clicked;
            this.Loaded += this.ShopSellView_Loaded;
        }

        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnCanceled(e);
        }

        private void buttonDeal_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnDealed(e);
        }

        private void ShopSellView_Loaded(object sender, EventArgs e)
        {
            this.ViewModel.Items.CollectionChanged += this.Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Sale value is half the summed Price. For example, 100 and 300 give 200, shown
            // without a unit suffix.
            var l = this.ViewModel.Items.Sum(p => p.Price) / 2;
            this.spanPrice.Text = l.ToString();
        }

        private void buttonReturn_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Moves the selected sale entry back into the selector. With nothing selected, a
            // message is logged instead.
            var item = this.listView.SelectedItem as CharacterItem;
            if (item == null)
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。");
                return;
            }

            this.ViewModel.Items.Remove(item);
            this._currentPanel.ViewModel.Items.Add(item);
        }

        /// <summary>
        /// Builds a new selector that excludes items already in the sale list. When the tab is
        /// shown again, those items are not offered twice.
        /// </summary>
        public override HtmlControlBase ShowPanel()
        {
            this._currentPanel = new ItemSelectorView();
            var viewModel = new ExcludedOwnItemSelectorViewModel();
            foreach (var item in this.ViewModel.Items)
            {
                viewModel.ExcludedIds.Add(item.Id);
            }
            this._currentPanel.ViewModel = viewModel;

            this._currentPanel.ViewModel.BindType = "half";
            this._currentPanel.ViewModel.OptionPropertyName = "Price";
            this._currentPanel.ViewModel.OptionText = " L";

            this._currentPanel.Canceled += (s, e) =>
                {
                    this.OnCanceled(e);
                };

            // Moves the picked object from the selector to the sale list without cloning.
            this._currentPanel.ItemSelected += (s, e) =>
                {
                    this._currentPanel.ViewModel.Items.Remove(e.Value);
                    this.ViewModel.Items.Add(e.Value);
                };

            PanelContainer.Instance.Open(this._currentPanel);
            return this._currentPanel;
        }

        private void InitializeComponent()
        {
            this.spanPrice = this.FindElement("spanPrice");
            this.buttonReturn = this.FindElement<Button>("buttonReturn");
            this.listView = this.FindControl<DetailListView>("listView");
            this.buttonCancel = this.FindElement<Button>("buttonCancel");
            this.buttonDeal = this.FindElement("buttonDeal");
        }
    }
}
