/*
 * A paged quest search window. The constructor registers label names for two enums, binds
 * QuestSearchWindowViewModel as the DataContext, sizes the list to the screen, and wires the
 * buttons and pull-to-refresh. On Loaded and on Search, LoadItems calls Load, and pulling fetches
 * the next page through LoadNext. Both paths show the loading view while fetching. Pulling is
 * re-enabled only when the returned page is full, so a short page ends paging. Show opens a
 * QuestWindowView for the selected scenario.
 */
namespace QuestNotesClientHtml.View.Main.Window.Quest
{
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Document;
    using PhoneGapSharpCore.Document.Elements;
    using PhoneGapSharpCore.Enum;
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Extend;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesClientHtml;
    using QuestNotesClientHtml.View.Common;
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;

    public class QuestSearchWindowView : WindowViewBase
    {
        private QuestSearchWindowViewModel _viewModel;
        private HtmlElement container;
        private HtmlElement editBox;
        private TextBox textBox;
        private Button buttonSearch;
        private HtmlElement listContainer;
        private ListView listView;
        private PullToRefreshView pullToRefreshView;
        private LoadingView loadingView;
        private Button buttonShow;
        private Button buttonClose;

        public QuestSearchWindowView()
        {
            this.InitializeComponent();
            // Both enums are registered before the view model is created and bound as DataContext
            // below.
            EnumRegister.RegisterNames<LabelAttribute>(typeof(RequireTimeType));
            EnumRegister.RegisterNames<LabelAttribute>(typeof(PlayerCountType));
            this._viewModel = new QuestSearchWindowViewModel();
            this._viewModel.PropertyChanged += new PropertyChangedEventHandler(this.viewModel_PropertyChanged);
            base.CascadeDataContextEnabled = false;
            base.DataContext = this._viewModel;
            base.Loaded += new EventHandler<EventArgs>(this.QuestSearchWindowView_Loaded);
            // The window is 70% of the screen height, and the list area is that height minus 120.
            // For example, a screen height of 800 gives 560 for the window and 440 for the list.
            this.Height = new double?(Screen.Height * 0.7);
            this.listContainer.Height = this.Height.Value - 120.0;
            this.buttonSearch.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonSearch_Clicked);
            this.buttonShow.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonShow_Clicked);
            this.buttonClose.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonClose_Clicked);
            this.pullToRefreshView.Pulled += new EventHandler<HtmlElementEventArgs>(this.PullToRefreshView_Pulled);
            // Pulling stays disabled until a load returns a full page.
            this.pullToRefreshView.IsEnabled = false;
        }

        private void PullToRefreshView_Pulled(object sender, HtmlElementEventArgs e)
        {
            this.loadingView.Visibility = Visibility.Visible;
            // Pulling is disabled during the fetch, so no further pull is handled while this page
            // loads.
            this.pullToRefreshView.IsEnabled = false;
            QuestNotesCommon.Extend.TaskExtend.ContinueWithOnDispatcher<System.Collections.Generic.List<CharacterScenario>>(this._viewModel.LoadNext(), delegate (Task<System.Collections.Generic.List<CharacterScenario>> p) {
                this.loadingView.Visibility = Visibility.Invisible;
                // A page shorter than CountPerPage leaves pulling disabled. For example, with 20
                // per page, a full page of 20 re-enables it, while a page of 7 does not.
                if (p.Result.Count == this._viewModel.CountPerPage)
                {
                    this.pullToRefreshView.IsEnabled = true;
                }
            });
        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change re-evaluates this. The edit box is visible for the Search,
            // OwnerSearch and TagSearch types and hidden for every other type.
            if ((((this._viewModel.SearchType == SearchType.Search) || (this._viewModel.SearchType == SearchType.OwnerSearch)) || (this._viewModel.SearchType == SearchType.TagSearch)))
            {
                this.editBox.Visibility = Visibility.Visible;
            }
            else
            {
                this.editBox.Visibility = Visibility.Invisible;
            }
        }

        private void buttonSearch_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.LoadItems();
        }

        private void buttonShow_Clicked(object sender, HtmlElementEventArgs e)
        {
            // If the selection is not a CharacterScenario, the click does nothing.
            CharacterScenario scenario = this.listView.SelectedItem as CharacterScenario;
            if (scenario != null)
            {
                WindowView<QuestWindowView> questWindow = new WindowView<QuestWindowView>();
                // Only the scenario id is handed to the new quest window's view model.
                questWindow.WindowContent.ViewModel.ScenarioId = scenario.Scenario.Id;
                questWindow.Show();
            }
        }

        private void buttonClose_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Window.Close();
        }

        private void LoadItems()
        {
            // This follows the same sequence as the pull handler, but calls Load instead of
            // LoadNext.
            this.pullToRefreshView.IsEnabled = false;
            this.loadingView.Visibility = Visibility.Visible;
            this._viewModel.Load().ContinueWith(delegate (Task<System.Collections.Generic.List<CharacterScenario>> p) {
                this.loadingView.Visibility = Visibility.Invisible;
                if (p.Result.Count == this._viewModel.CountPerPage)
                {
                    this.pullToRefreshView.IsEnabled = true;
                }
            });
        }

        private void QuestSearchWindowView_Loaded(object sender, EventArgs e)
        {
            this.Title = "QuestSearch";
            this.LoadItems();
        }

        public bool IsBoardSearch
        {
            get
            {
                // The value is stored only on the view model. This view keeps no copy.
                return this._viewModel.IsBoardSearch;
            }
            set
            {
                this._viewModel.IsBoardSearch = value;
            }
        }

        public override double WindowWidth
        {
            get
            {
                return 800.0;
            }
        }

        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
            this.editBox = base.FindElement("editBox");
            this.textBox = base.FindElement<TextBox>("textBox");
            this.buttonSearch = base.FindElement<Button>("buttonSearch");
            this.listContainer = base.FindElement("listContainer");
            this.listView = base.FindElement<ListView>("listView");
            this.pullToRefreshView = base.FindControl<PullToRefreshView>("pullToRefreshView");
            this.loadingView = base.FindControl<LoadingView>("loadingView");
            this.buttonShow = base.FindElement<Button>("buttonShow");
            this.buttonClose = base.FindElement<Button>("buttonClose");
        }
    }

}
