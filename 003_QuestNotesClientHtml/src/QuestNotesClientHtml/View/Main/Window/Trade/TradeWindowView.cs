/*
 * A trade window between the user and a target, driven by TradeViewModel. The constructor binds
 * the view model, subscribes to its Commited, Canceled and Readied events, registers it with the
 * user's TradeManager, and prepares an item selector panel. Items move between the character's
 * inventory and the own offer list: Add opens the selector, a chosen non-exclusive item leaves the
 * inventory, and Delete moves the selected offer item back. Order locks the offer inputs and sends
 * the offer. Readied reveals the Trade button, and a commit or cancel from the view model closes
 * the window.
 */
namespace QuestNotesClientHtml.View.Main.Window.Trade
{
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Document;
    using PhoneGapSharpCore.Document.Elements;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Extend;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Utility;
    using QuestNotesCommon.ViewModel;
    using QuestNotesClientHtml.View.Common;
    using QuestNotesClientHtml.View.Main.Panel;
    using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
    using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
    using System;

    public class TradeWindowView : WindowViewBase
    {
        private ItemSelectorView _selector;
        private TradeViewModel _viewModel;
        private HtmlElement container;
        private TextBox inputMoney;
        private HtmlElement spanMoneyOther;
        private Button buttonDelete;
        private Button buttonAdd;
        private DetailListView listViewOwn;
        private DetailListView listViewOther;
        private HtmlElement buttonTrade;
        private Button buttonCancel;
        private Button buttonOrder;

        /// <summary>
        /// This is copied into the view model only on Loaded, so it must be set before the view
        /// loads.
        /// </summary>
        public string TargetId { get; set; }

        public TradeWindowView()
        {
            this.InitializeComponent();
            this._viewModel = new TradeViewModel();
            base.DataContext = (StructuralObjectBase) this._viewModel;
            this._viewModel.Commited += new EventHandler(this._viewModel_Commited);
            this._viewModel.Canceled += new EventHandler(this._viewModel_Canceled);
            this._viewModel.Readied += new EventHandler(this._viewModel_Readied);
            // The view model is registered at construction, before TargetId has reached it.
            UserDataManager.TradeManager.Add(this._viewModel);
            this.listViewOwn.Height = new double?(Screen.Height * 0.4);
            // Each list binds by name to a different view model collection: the user's own offer
            // and the target's offer.
            this.listViewOwn.BindSourcePropertyName = "CharacterItemsOwn";
            this.listViewOther.Height = new double?(Screen.Height * 0.4);
            this.listViewOther.BindSourcePropertyName = "CharacterItemsTarget";
            this.buttonAdd.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonAdd_Clicked);
            this.buttonCancel.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonCancel_Clicked);
            this.buttonDelete.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonDelete_Clicked);
            this.buttonOrder.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonOrder_Clicked);
            this.buttonTrade.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonTrade_Clicked);
            base.Loaded += new EventHandler<EventArgs>(this.TradeWindowView_Loaded);
            // The Trade button stays hidden until the view model raises Readied.
            this.buttonTrade.Visibility = Visibility.Invisible;
            this.InitializeSelector();
            base.Loading += new EventHandler<EventArgs>(this.TradeWindowView_Loading);
        }

        private void TradeWindowView_Loading(object sender, EventArgs e)
        {
            this.Title = "Trade";
        }

        private void TradeWindowView_Loaded(object sender, EventArgs e)
        {
            TutorialUtility.ShowTutorial(TutorialType.Trade1);
            // The view model receives the target id only at this point.
            this._viewModel.TargetId = this.TargetId;
        }

        private void buttonTrade_Clicked(object sender, HtmlElementEventArgs e)
        {
            this._viewModel.SendAcceptMessage();
            // The button is disabled after one click, so this handler sends the accept message
            // once.
            this.buttonTrade.IsEnabled = false;
        }

        private void InitializeSelector()
        {
            this._selector = new ItemSelectorView();
            OwnItemSelectorViewModel viewModel = new OwnItemSelectorViewModel();
            // A single selector instance, created here, is reused for every Add click.
            this._selector.ViewModel = viewModel;
            this._selector.ItemSelected += new EventHandler<EventArgs<CharacterItem>>(this.selector_ItemSelected);
        }

        private void _viewModel_Readied(object sender, EventArgs e)
        {
            this.buttonTrade.Visibility = Visibility.Visible;
        }

        private void _viewModel_Commited(object sender, EventArgs e)
        {
            // Window is looked up from the parents and may be null, so Close is called only when a
            // host window exists.
            if (this.Window != null)
            {
                this.Window.Close();
            }
        }

        private void _viewModel_Canceled(object sender, EventArgs e)
        {
            if (this.Window != null)
            {
                this.Window.Close();
            }
        }

        private void buttonOrder_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Validation applies only when something is offered. An offer with no items and zero
            // money is sent without calling Validate. For example, one item with 0 money runs
            // Validate and returns early if it fails.
            if ((this._viewModel.CharacterItemsOwn.Count > 0 || this._viewModel.MoneyOwn > 0) && !this._viewModel.Validate())
            {
                return;
            }
            // All offer-editing controls are disabled after ordering, and nothing in this class
            // enables them again.
            this.buttonOrder.IsEnabled = false;
            this.buttonDelete.IsEnabled = false;
            this.buttonAdd.IsEnabled = false;
            this.inputMoney.IsEnabled = false;
            this._viewModel.SendOrder();
        }

        private void buttonDelete_Clicked(object sender, HtmlElementEventArgs e)
        {
            CharacterItem target = this.listViewOwn.SelectedItem as CharacterItem;
            // With nothing selected, only a log message is written.
            if (target == null)
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。");
            }
            else
            {
                // The item leaves the offer and returns to the inventory, which mirrors the move
                // in selector_ItemSelected.
                this._viewModel.CharacterItemsOwn.Remove(target);
                UserDataManager.Character.CharacterBase.CharacterItem.Add(target);
            }
        }

        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs htmlElementEventArgs)
        {
            // The local cancel runs before the cancel message is sent.
            this._viewModel.Cancel();
            this._viewModel.SendCancelMessage();
        }

        private void buttonAdd_Clicked(object sender, HtmlElementEventArgs htmlElementEventArgs)
        {
            PanelContainer.Instance.Replace(this._selector);
        }

        private void selector_ItemSelected(object sender, EventArgs<CharacterItem> e)
        {
            // Exclusive items are refused with a log message, and the selector stays open.
            if (e.Value.IsExclusive)
            {
                UserDataManager.MainView.LogView.AddMessage("このアイテムはトレードできません。");
            }
            else
            {
                UserDataManager.Character.CharacterBase.CharacterItem.Remove(e.Value);
                this._viewModel.CharacterItemsOwn.Add(e.Value);
                // The selector panel is closed only after the item has been moved.
                PanelContainer.Instance.Close(this._selector);
            }
        }

        public override double WindowWidth
        {
            get
            {
                return 700.0;
            }
        }

        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
            this.inputMoney = base.FindElement<TextBox>("inputMoney");
            this.spanMoneyOther = base.FindElement("spanMoneyOther");
            this.buttonDelete = base.FindElement<Button>("buttonDelete");
            this.buttonAdd = base.FindElement<Button>("buttonAdd");
            this.listViewOwn = base.FindControl<DetailListView>("listViewOwn");
            this.listViewOther = base.FindControl<DetailListView>("listViewOther");
            this.buttonTrade = base.FindElement("buttonTrade");
            this.buttonCancel = base.FindElement<Button>("buttonCancel");
            this.buttonOrder = base.FindElement<Button>("buttonOrder");
        }
    }
}
