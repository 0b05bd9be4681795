/*
 * Buy tab of the shop cart: the player picks items from a selector panel into a cart list, and the
 * running total is shown in money or in honor points. The constructor sets labels and the list's
 * price column for the shop kind, and wires the buttons. ShowPanel opens the selector; each pick
 * adds a clone to the shared ShopViewModel.Items. The total is refreshed whenever that collection
 * changes. The owning cart reads the items when Deal is raised.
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
using QuestNotesCommon.Enums;

namespace QuestNotesClientHtml.View.Main.Panel.ShopPanel
{
    public class ShopBuyView
         : ShopViewBase
    {
        /// <summary>
        /// Chooses honor points (Item.Honor, suffix " H") or money (Price, suffix " L") for every
        /// label, column and total in this view.
        /// </summary>
        private bool _isHonorShop;

        private HtmlElement spanCurentHeader;

        private HtmlElement spanCurrentPrice;

        private HtmlElement spanHeader;

        private HtmlElement spanPrice;

        private Button buttonReturn;

        private DetailListView listView;

        private Button buttonCancel;

        private HtmlElement buttonDeal;

        /// <summary>
        /// Set by the owning cart before ShowPanel runs; it is passed on to the selector to limit
        /// which items are offered.
        /// </summary>
        public List<string> ItemIds { get; set; }

        public ShopBuyView(bool isHonorShop)
        {
            // Must run first, because the branches below write to the elements it looks up.
            this.InitializeComponent();
            this._isHonorShop = isHonorShop;
            if (isHonorShop)
            {
                this.spanCurentHeader.Text = "所持:";
                this.spanCurrentPrice.Text = UserDataManager.User.Honor.ToString() + " H";
                this.spanHeader.Text = "名誉点:";
                this.listView.OptionPropertyName = "Honor";
                this.listView.OptionText = " H";
            }
            else
            {
                this.spanCurentHeader.Text = "所持:";
                this.spanCurrentPrice.Text = UserDataManager.Character.CharacterBase.PlayerCharacter.TotalMoney.ToString() + " L";
                this.spanHeader.Text = "金額:";
                this.listView.OptionPropertyName = "Price";
                this.listView.OptionText = " L";
            }
            this.buttonReturn.Clicked += buttonReturn_Clicked;
            this.buttonDeal.Clicked += this.buttonDeal_Clicked;
            this.buttonCancel.Clicked += buttonCancel_Clicked;
            this.Loaded += this.ShopBuyView_Loaded;
        }

        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnCanceled(e);
        }

        private void buttonDeal_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnDealed(e);
        }

        private void ShopBuyView_Loaded(object sender, EventArgs e)
        {
            // Subscribed on Loaded rather than in the constructor, so the total label stays empty
            // until the cart first changes.
            this.ViewModel.Items.CollectionChanged += this.Items_CollectionChanged;
        }

        /// <summary>
        /// Recomputes the whole total on any add or remove. For example, cart prices of 100 and 250
        /// give "350 L".
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_isHonorShop)
            {
                // Honor comes from the item definition, while money uses the cart entry's own
                // Price.
                var l = this.ViewModel.Items.Sum(p => p.Item.Honor);
                this.spanPrice.Text = l.ToString() + " H";
            }
            else
            {
                var l = this.ViewModel.Items.Sum(p => p.Price);
                this.spanPrice.Text = l.ToString() + " L";
            }
        }

        /// <summary>
        /// Removes the highlighted entry from the cart. Nothing is given back to the selector,
        /// because its items were cloned when picked. Does nothing when no entry is selected.
        /// </summary>
        private void buttonReturn_Clicked(object sender, HtmlElementEventArgs e)
        {
            var item = this.listView.SelectedItem as CharacterItem;
            if (item == null)
            {
                return;
            }
            this.ViewModel.Items.Remove(item);
        }

        /// <summary>
        /// Opens a new selector for this shop's item ids, using the same price column as the cart
        /// list, and returns it so the cart can close it on a tab switch.
        /// </summary>
        public override HtmlControlBase ShowPanel()
        {
            var panel = new ItemSelectorView();

            panel.ViewModel = new ShopItemSelector()
            {
                ItemIds = this.ItemIds,
            };

            if (_isHonorShop)
            {
                panel.ViewModel.OptionPropertyName = "Honor";
                panel.ViewModel.OptionText = " H";
            }
            else
            {
                panel.ViewModel.OptionPropertyName = "Price";
                panel.ViewModel.OptionText = " L";
            }

            // Cancelling in the selector counts as cancelling this view, and the cart handles that
            // by closing.
            panel.Canceled += Item_Canceled;
            panel.ItemSelected += item_ItemSelected;
            PanelContainer.Instance.Open(panel);
            return panel;
        }

        private void Item_Canceled(object sender, EventArgs e)
        {
            this.OnCanceled(e);
        }

        /// <summary>
        /// Each pick adds a separate clone, so the same shop item can be added to the cart more
        /// than once.
        /// </summary>
        private void item_ItemSelected(object sender, QuestNotesCommon.Extend.EventArgs<QuestNotesCommon.Model.Entity.CharacterItem> e)
        {
            this.ViewModel.Items.Add(e.Value.Clone());
        }

        private void InitializeComponent()
        {
            this.spanCurentHeader = this.FindElement("spanCurentHeader");
            this.spanCurrentPrice = this.FindElement("spanCurrentPrice");
            this.spanHeader = this.FindElement("spanHeader");
            this.spanPrice = this.FindElement("spanPrice");
            this.buttonReturn = this.FindElement<Button>("buttonReturn");
            this.listView = this.FindControl<DetailListView>("listView");
            this.buttonCancel = this.FindElement<Button>("buttonCancel");
            this.buttonDeal = this.FindElement("buttonDeal");
        }
    }
}
