/*
 * A modal quest detail window with a fixed width of 610. On Loaded it asks QuestViewModel to load.
 * When CharacterScenarioLoaded fires, it fills clear rate, rating, notice, license and tags and
 * binds the CharacterScenario, or closes if nothing came back. Accept delegates to
 * ViewModel.Accept and closes afterwards. The view model's party request is answered by a
 * CreatePartyWindowView. "More" opens the reviews for the scenario.
 */
using System;
using System.Threading.Tasks;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Enum;
using PhoneGapSharpCore.Utility;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Window.Party;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel.Quest;

namespace QuestNotesClientHtml.View.Main.Window.Quest
{
    /// <summary>
    /// define QuestWindowView
    /// </summary>
    public class QuestWindowView : WindowViewBase
    {
        #region declaration

        HtmlElement container;
        HtmlElement divScenario;
        HtmlElement divSummary;
        HtmlElement spanLevel;
        HtmlElement spanTime;
        HtmlElement licenseContainer;
        HtmlElement spanAccessCounter;
        HtmlElement spanClearRate;
        RatingView rating;
        HtmlElement buttonMore;
        HtmlElement divTag;
        HtmlElement divTagContainer;
        HtmlElement divAcceptQuest;
        HtmlElement divNotify;
        HtmlElement buttonAccept;
        HtmlElement buttonCancel;

        #endregion

        #region プロパティ

        public QuestViewModel ViewModel { get; set; }
    
        #endregion // end region on プロパティ

        #region コンストラクタ

        public QuestWindowView()
        {
            InitializeComponent();
            
            EnumRegister.RegisterNames<LabelAttribute>( typeof(RequireTimeType) );

            ViewModel = new QuestViewModel();
            // The view model calls this when it needs a party and awaits the returned task.
            ViewModel.OnPartyOrganization = OnOrganizeParty;
            ViewModel.CharacterScenarioLoaded += (sender, e) => OnCharacterScenarioLoaded(sender, e);
            CascadeDataContextEnabled = false;

            buttonAccept.Clicked += buttonAccept_Clicked;
            buttonCancel.Clicked += buttonCancel_Clicked;
            buttonMore.Clicked += buttonMore_Clicked;
            Loading += QuesWindowView_Loading;
            Loaded += QuestWindowView_Loaded;

            // The rating only displays the scenario's average and does not accept input.
            rating.IsEnabled = false;
        }

        #endregion // end region on コンストラクタ

        #region methods

        /// <summary>
        /// Turns the party window into a task. The task completes with the window's Result when
        /// that window is Unloaded and stays pending until then. TaskCompletionSource.SetResult
        /// throws if Unloaded fires a second time.
        /// </summary>
        Task<bool> OnOrganizeParty()
        {
            var taskSource = new System.Threading.Tasks.TaskCompletionSource<bool>();
            var createPartyWindow = new WindowView<CreatePartyWindowView>();
            // The party window asks for as many characters as the scenario recommends.
            createPartyWindow.WindowContent.Count = ViewModel.Scenario.RecommendedCharacterCount;
            createPartyWindow.Unloaded += (object s, System.EventArgs e) => taskSource.SetResult( createPartyWindow.WindowContent.Result);
            createPartyWindow.Show();
            return taskSource.Task;
        }

        void buttonMore_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The scenario id reaches ReviewWindowView through the WindowContent initializer,
            // before Show triggers its load.
            var reviewWindow = new WindowView<ReviewWindowView>
            {
                WindowContent =
                {
                    ScenarioId = ViewModel.ScenarioId
                }
            };
            reviewWindow.Show();
        }

        /// <summary>
        /// draw相当のロード終了後に呼び出されるハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void QuesWindowView_Loading(object sender, EventArgs e)
        {
            Window.IsModal = true;
            Title = "Quest";
        }

        /// <summary>
        /// 画面に値がセットされたらそのデータをHTMLにバインドする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnCharacterScenarioLoaded(object sender, QuestNotesCommon.Extend.EventArgs<CharacterScenario> e)
        {
            // A null value means no scenario was loaded. The window closes and nothing is bound.
            if (e.Value == null)
            {
                Window.Close();
                return;
            }

            var scenario = e.Value.Scenario;

            // プレイ回数、クリア回数など集計情報を取得
            if (scenario.PlayCount != 0)
            {
                var playCount = (double)scenario.PlayCount;
                var clearCount = (double)scenario.ClearCount;
                spanClearRate.Text = ((int)(clearCount / playCount * 100)).ToString() + "%";
            }

            // 評価値を取得
            if (scenario.RateCount != 0)
            {
                var total = (double)scenario.TotalRate;
                var count = (double)scenario.RateCount;
                // The average rating is halved. A total of 36 over 4 ratings gives 9, shown as
                // 4.5.
                rating.Value = (total / count / 2);
            }

            // The description is modified in place on the scenario before DataContext is set, so
            // the binding sees the cleaned text.
            scenario.Description = ScriptUtility.RemoveNewLine(scenario.Description);
            var notifyMessage = e.Value.GetNotifyMessage();
            // When a notice message exists, it is shown and the Accept button is hidden.
            if (!string.IsNullOrEmpty(notifyMessage))
            {
                divNotify.Text = notifyMessage;
                buttonAccept.Visibility = Visibility.none;
            }
            if (scenario.HasPublic)
            {
                TutorialUtility.ShowTutorial(TutorialType.QuestSearch);
            }
            if (scenario.LicenseData != null)
            {
                var license = new LicenseView(scenario.LicenseData);
                Add(license, licenseContainer);
            }
            // Binding is set only after the scenario fields above have been adjusted.
            DataContext = e.Value;

            // TagView has cascading data context turned off, so it is given the CharacterScenario
            // explicitly.
            var tagView = new TagView();
            tagView.DataContext = e.Value;
            Add(tagView, divTagContainer);
        }

        #region "method : QuestWindowView_Loaded"
        void QuestWindowView_Loaded (object sender, EventArgs e){
            ViewModel.Load();
        }
        #endregion

        #region "method : buttonCancel_Clicked"
        void buttonCancel_Clicked (object sender, HtmlElementEventArgs e){
            Window.Close();
        }
        #endregion

        #region "method : buttonAccept_Clicked"
        /// <summary>
        /// The window closes in the continuation of the accept task.
        /// </summary>
        void buttonAccept_Clicked (object sender, HtmlElementEventArgs e){

            // 受注依頼
            ViewModel.Accept().ContinueWithIfOnDispatcher(task => Window.Close());
        }
        #endregion

        public override double WindowWidth
        {
            get
            {
                return 610;
            }
        }

        void InitializeComponent()
        {
            container = FindElement("container");
            divScenario = FindElement("divScenario");
            divSummary = FindElement("divSummary");
            spanLevel = FindElement("spanLevel");
            spanTime = FindElement("spanTime");
            licenseContainer = FindElement("licenseContainer");
            spanAccessCounter = FindElement("spanAccessCounter");
            spanClearRate = FindElement("spanClearRate");
            rating = FindControl<RatingView>("rating");
            buttonMore = FindElement("buttonMore");
            divTag = FindElement("divTag");
            divTagContainer = FindElement("divTagContainer");
            divAcceptQuest = FindElement("divAcceptQuest");
            divNotify = FindElement("divNotify");
            buttonAccept = FindElement("buttonAccept");
            buttonCancel = FindElement("buttonCancel");
        }

        #endregion // end region on methods

    }
}
