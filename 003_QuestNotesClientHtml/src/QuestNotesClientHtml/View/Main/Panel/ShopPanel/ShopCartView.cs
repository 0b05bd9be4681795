/*
 * Tabbed shop dialog that holds a buy tab, a sell tab, or both, depending on ShopType. Each tab is
 * a ShopViewBase that opens its own item selector panel. The cart keeps track of the selector it
 * opened last and closes it before opening the one for a newly selected tab. Deal or Cancel from
 * either tab closes the whole cart. Before closing, Deal is passed on through this class's Dealed
 * event, and listeners read BuyList and SellList.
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
using QuestNotesCommon.View;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.View.Main.Panel.ShopPanel
{
    public class ShopCartView
         : HtmlControlBase, ITemporaryPanel, IViewer
    {
        private TabControl tabControl;

        /// <summary>
        /// Empty when the shop type has no buy tab, so callers never see null.
        /// </summary>
        public IEnumerable<QuestNotesCommon.Model.Entity.CharacterItem> BuyList
        {
            get
            {
                if (this._buyView == null)
                {
                    return Enumerable.Empty<CharacterItem>();
                }
                return this._buyView.ViewModel.Items;
            }
        }

        /// <summary>
        /// Empty when the shop type has no sell tab.
        /// </summary>
        public IEnumerable<QuestNotesCommon.Model.Entity.CharacterItem> SellList
        {
            get
            {
                if (this._sellView == null)
                {
                    return Enumerable.Empty<CharacterItem>();
                }
                return this._sellView.ViewModel.Items;
            }
        }

        public QuestNotesCommon.Command.ShopType ShopType { get; set; }

        /// <summary>
        /// The tab whose selector is open. It is used to avoid reopening the selector for the same
        /// tab.
        /// </summary>
        ShopViewBase _curretnShopView;

        /// <summary>
        /// The selector panel opened last, or null after it unloads. It is closed on a tab change.
        /// </summary>
        HtmlControlBase _currentPanel;

        ShopBuyView _buyView;

        ShopSellView _sellView;

        private bool _isHonorShop;

        public ShopCartView(QuestNotesCommon.Command.ShopType shopType, List<string> itemIds, bool isHonorShop)
        {
            this._isHonorShop = isHonorShop;
            this.ShopType = shopType;
            this.InitializeComponent();
            // ShopType.All creates both tabs, with buy added first. Buy or Sell creates only that
            // tab.
            if (this.ShopType == QuestNotesCommon.Command.ShopType.All
                || this.ShopType ==  QuestNotesCommon.Command.ShopType.Buy)
            {
                this._buyView = new ShopBuyView(this._isHonorShop);
                this._buyView.ItemIds = itemIds;
                this._buyView.Dealed += this._view_Dealed;
                this._buyView.Canceled += this._view_Canceled;
                this.tabControl.AddTab(this._buyView, "購入");
            }
            if (this.ShopType == QuestNotesCommon.Command.ShopType.All
                || this.ShopType ==  QuestNotesCommon.Command.ShopType.Sell)
            {
                this._sellView = new ShopSellView();
                this._sellView.Dealed += this._view_Dealed;
                this._sellView.Canceled += this._view_Canceled;
                this.tabControl.AddTab(this._sellView, "売却");
            }
            this.tabControl.SelectionChanged += this.tabControl_SelectionChanged;
            this.Loaded += this.ShopCartView_Loaded;
        }

        /// <summary>
        /// A cancel from either tab or its selector closes the whole cart.
        /// </summary>
        private void _view_Canceled(object sender, EventArgs e)
        {
            PanelContainer.Instance.Close(this);
        }

        private void _view_Dealed(object sender, EventArgs e)
        {
            // The purchase is blocked only when the weight check rejects the buy count, a buy tab
            // exists and the buy list is not empty. A sell-only deal, or an empty buy list, always
            // passes.
            if (UserDataManager.Character.Weight.IsTotalOver(this.BuyList.Count()) && this._buyView != null && this.BuyList.Any())
            {
                UserDataManager.MainView.LogView.AddMessage("所持数が最大を超えるため購入できません。");
                return;
            }
            // Raised before closing, so listeners act on the lists while the cart is still open.
            this.OnDealed(e);
            PanelContainer.Instance.Close(this);
        }

        private void ShopCartView_Loaded(object sender, EventArgs e)
        {
            // Opens the selector for the first selected tab. After that, tab changes open it.
            this.ShowSelectedPanel();
            if (this._isHonorShop)
            {
                TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.H06);
            }
            else
            {
                TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.H05);
            }
        }

        public event EventHandler Dealed;

        protected virtual void OnDealed(EventArgs e)
        {
            var handler = this.Dealed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Closes the previous tab's selector first, so only one selector panel is open at a time.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, HtmlElementEventArgs e)
        {
            PanelContainer.Instance.Close(this._currentPanel);
            this.ShowSelectedPanel();
        }

        /// <summary>
        /// Opens the selector of the selected tab unless that tab is already current. Remembers the
        /// opened panel as current.
        /// </summary>
        private void ShowSelectedPanel()
        {
            var p = this.tabControl.SelectedItem as ShopViewBase;
            if (this._curretnShopView == p)
            {
                return;
            }
            this._curretnShopView = p;
            var panel = p.ShowPanel();
            this._currentPanel = panel;
            // The check against the captured panel stops an older panel's late unload from
            // clearing the reference to a newer one.
            this._currentPanel.Unloaded += (s, e) =>
                {
                    if (this._currentPanel == panel)
                    {
                        this._currentPanel = null;
                    }
                };
        }

        /// <summary>
        /// Closes the cart from outside, in the same way as a cancel.
        /// </summary>
        public void Break()
        {
            PanelContainer.Instance.Close(this);
        }

        private void InitializeComponent()
        {
            this.tabControl = this.FindControl<TabControl>("tabControl");
        }
    }
}
