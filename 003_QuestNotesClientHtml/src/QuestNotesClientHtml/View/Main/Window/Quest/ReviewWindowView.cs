/*
 * A window that lists reviews for ScenarioId. On Loaded it shows a loading indicator and loads
 * reviews through ReviewListViewModel. Back on the dispatcher, it hides the indicator and binds
 * the view model as DataContext. ScenarioId must be set before the window loads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.ViewModel.Quest.Review;

namespace QuestNotesClientHtml.View.Main.Window.Quest
{
    /// <summary>
    /// define ReviewWindowView
    /// </summary>
    public class ReviewWindowView : WindowViewBase
    {

        #region declaration

        /// <summary>
        /// Each window creates and owns its own review list view model.
        /// </summary>
        ReviewListViewModel _viewModel;

        HtmlElement container;
        LoadingView loadingView;
        HtmlElement listContainer;
        ListView listView;
        Button buttonClose;

        #endregion

        #region プロパティ

        public string ScenarioId { get; set; }

        #endregion // end region on プロパティ

        #region コンストラクタ

        public ReviewWindowView()
        {
            InitializeComponent();
            CascadeDataContextEnabled = false;

            _viewModel = new ReviewListViewModel();
            // The window height is 70% of the screen, and the list container is 60 less. A
            // 1000-high screen gives a 700 window with a 640 list.
            Height = Screen.Height * 0.7;

            // for over flow
            listContainer.Height = Height.Value - 60;

            buttonClose.Clicked += buttonClose_Clicked;
            Loaded += ReviewWindowView_Loaded;
            Loading += ReviewWindowView_Loading;
        }

        #endregion // end region on コンストラクタ

        #region "method : ReviewWindowView_Loading"
        void ReviewWindowView_Loading (object sender, EventArgs e){
            Title = "Review";
        }
        #endregion

        #region "method : ReviewWindowView_Loaded"
        void ReviewWindowView_Loaded (object sender, EventArgs e){
            loadingView.Visibility = Visibility.visible;
            // The continuation runs on the dispatcher, so UI elements can be changed there.
            // DataContext is assigned only after loading, so the list binds to a filled model, and
            // the task's review list itself is not used.
            _viewModel.LoadByScenarioId(ScenarioId).ContinueWithOnDispatcher((Task<List<Review>> p) =>
            {
                loadingView.Visibility = Visibility.none;
                DataContext = _viewModel;
            });
        }
        #endregion

        #region "method : buttonClose_Clicked"
        void buttonClose_Clicked (object sender, HtmlElementEventArgs e){
            Window.Close();
        }
        #endregion

        public override double WindowWidth
        {
            get
            {
                return 500;
            }
        }

        void InitializeComponent()
        {
            container = FindElement("container");
            loadingView = FindControl<LoadingView>("loadingView");
            listContainer = FindElement("listContainer");
            listView = FindElement<ListView>("listView");
            buttonClose = FindElement<Button>("buttonClose");
        }

    }
}
