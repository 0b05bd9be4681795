/*
 * Shows the repository of stored items and deposited money, paired with a selector of the
 * character's own items. On Loaded it shows a tutorial, displays the user's money and loads the
 * view model. Only after a successful load does it set the view model as data context, hide the
 * loading view and open an ItemSelectorView in the panel container. Items chosen in the selector
 * move from the character into the repository, the retrieve button moves the selected stored item
 * back, and unloading the selector closes this panel too.
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesCommon;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel;
using System;
using System.Collections.Generic;

namespace QuestNotesClientHtml.View.Main.Panel.RepositoryPanel
{
    public class RepositoryView : HtmlControlBase
    {
        public override bool IsStretch
        {
            get { return true; }
        }


        RepositoryViewModel _viewModel;
        ItemSelectorView _selectorView;

        HtmlElement container;
        LoadingView loadingView;
        HtmlElement spanMoeny;
        HtmlElement buttonMoney;
        DetailListView listView;
        HtmlElement buttonDetail;
        HtmlElement buttonRetrieve;


        public RepositoryView()
        {
            InitializeComponent();

            this._viewModel = new RepositoryViewModel();
            // The list reads its items from the CharacterItems property of its binding source,
            // which becomes the view model after loading.
            this.listView.BindSourcePropertyName = "CharacterItems";
            this.CascadeDataContextEnabled = false;

            this.buttonRetrieve.Clicked += this.buttonRetrieve_Clicked;
            this.buttonMoney.Clicked += this.buttonMoney_Clicked;
            this.buttonDetail.Clicked += this.buttonDetail_Clicked;
            this.Loaded += this.RepositoryView_Loaded;
        }

        private void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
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

        private void ShowItemPanel()
        {
            this._selectorView = new ItemSelectorView();
            // Ties the two panels together: when the selector goes away, this repository panel is
            // closed as well.
            this._selectorView.Unloaded += this._selectorView_Unloaded;

            var selectorViewModel = new RepositorySelectorViewModel();
            selectorViewModel.CancelButtonText = "閉じる";
            selectorViewModel.SelectButtonIcon = "arrow-l";
            this._selectorView.ViewModel = selectorViewModel;

            this._selectorView.ItemSelected += (s, e) =>
            {
                // The chosen item is taken off the character first and then handed to PutItem as a
                // one-element list.
                UserDataManager.Character.CharacterBase.CharacterItem.Remove(e.Value);
                this._viewModel.PutItem(new List<CharacterItem>(){ e.Value});
            };

            PanelContainer.Instance.Open(this._selectorView);
        }

        private void _selectorView_Unloaded(object sender, EventArgs e)
        {
            // Locates the enclosing PanelContainer through the parent chain and closes this panel
            // in it.
            this.FindParent<PanelContainer>().Close(this);
        }

        private void RepositoryView_Loaded(object sender, EventArgs e)
        {
            TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.RepositoryPanel);
            // Read once here; buttonMoney_Clicked refreshes it after each edit.
            this.spanMoeny.Text = UserDataManager.User.Money.ToString();
            this._viewModel.Load()
                .ContinueWithOnDispatcher(p =>
                {
                    // On failure the data context is never set and the selector is not opened, so
                    // only the log message shows the problem.
                    if (p.IsFaulted)
                    {
                        this.loadingView.Visibility = Visibility.Hidden;
                        UserDataManager.MainView.LogView.AddMessage("通信に失敗しました。");
                        return;
                    }
                    // Assigned only after the load completes, so the list binds to the loaded
                    // repository contents.
                    this.DataContext = this._viewModel;
                    this.loadingView.Visibility = Visibility.Hidden;
                    ShowItemPanel();
                });
        }

        private void buttonMoney_Clicked(object sender, HtmlElementEventArgs e)
        {
            var inputView = new InputView();
            inputView.Title = "預金金額の設定";
            inputView.Header = "預けておく金額を入力してください。";
            inputView.InputType = QuestNotesClientHtml.View.Common.InputType.Number;
            inputView.Value = UserDataManager.User.Money.ToString();
            inputView.Show()
                .ContinueWithIfOnDispatcher(p =>
                {
                    string str = inputView.Value;
                    int result = 0;
                    // Non-numeric input is ignored. For example, "500" calls
                    // SetRepositoryMoney(500), while "abc" changes nothing. The label is refreshed
                    // from User.Money in both cases.
                    if (int.TryParse(str, out result)) 
                    {
                        this._viewModel.SetRepositoryMoney(result);
                    }
                    this.spanMoeny.Text = UserDataManager.User.Money.ToString();
                });
        }

        private void buttonRetrieve_Clicked(object sender, HtmlElementEventArgs e)
        {
            var characterItem = this.listView.SelectedItem as CharacterItem;
            if (characterItem == null)
            {
                UserDataManager.MainView.LogView.AddMessage("対象を選択してください。");
                return;
            }

            // The item is added back to the character only when RetriveItem returns true; on false
            // the character's item list is left unchanged.
            if (this._viewModel.RetriveItem(new List<CharacterItem>() { characterItem }))
            {
                UserDataManager.Character.CharacterBase.CharacterItem.Add(characterItem);
            }
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.loadingView = this.FindControl<LoadingView>("loadingView");
            this.spanMoeny = this.FindElement("spanMoeny");
            this.buttonMoney = this.FindElement("buttonMoney");
            this.listView = this.FindControl<DetailListView>("listView");
            this.buttonDetail = this.FindElement("buttonDetail");
            this.buttonRetrieve = this.FindElement("buttonRetrieve");
        }
    }
}
