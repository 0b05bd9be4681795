/*
 * The main screen's root view. It finds its child controls by id and registers itself as
 * UserDataManager.MainView. It then passes events between the shared managers and those children.
 * When the board navigator fires Navigated, ResetBoardView clears the windows, panels and timers,
 * and clears the control layer too when asked. JoinBoard then fills the board, community, info and
 * party views and subscribes to property changes on the current character. The footer selection
 * switches between the log view and the main panels, and the tactics panel shown depends on
 * whether the operating character is the user's own character.
 */
using System;
namespace QuestNotesClientHtml.View.Main
{
    using System.Collections.Generic;
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Document;

    using QuestNotesClientHtml.Utility;
    using QuestNotesClientHtml.View.Common;
    using QuestNotesClientHtml.View.Main.Board;
    using QuestNotesClientHtml.View.Main.CharacterTag;
    using QuestNotesClientHtml.View.Main.Log;
    using QuestNotesClientHtml.View.Main.Panel;
    using QuestNotesClientHtml.View.Main.Panel.TacticsPanel;
    using QuestNotesClientHtml.View.Main.Window;
    using QuestNotesClientHtml.View.Main.Window.Quest;
    using QuestNotesCommon;
    using QuestNotesCommon.Command;
    using QuestNotesCommon.DataContainer;
    using QuestNotesCommon.Extend;
    using QuestNotesCommon.Interface;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Model.Action;
    using QuestNotesCommon.Model.Board;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Log;
    using QuestNotesCommon.View;
    using QuestNotesCommon.ViewModel;

    /// <summary>
    /// メインレイアウトビュー
    /// </summary>
    public class LayoutRootView : HtmlControlBase, IMainView
    {
        /// <summary>
        /// Created only in InitializeNavigateWindow, which runs on every ResetBoardView.
        /// ShowWaitingWindow and CloseWaitingWindow dereference it, so they need a navigation reset
        /// to have happened first.
        /// </summary>
        WindowView<WaitingWindowView> _navigationWaitngWindow;

        /// <summary>
        /// The character the party tags were last refreshed for in JoinBoard. Joining another board
        /// with the same character skips the refresh.
        /// </summary>
        Character _currentCharacter;

        /// <summary>
        /// Built with this view in the constructor. JoinBoard hands board setup to its
        /// InitializeJoinedView and stops early when that returns false.
        /// </summary>
        MainViewModel _mainViewModel;

        /// <summary>ログビュー</summary>
        LogView _logView;

        /// <summary>戦術ビュー</summary>
        OtherTacticsPanelView _otherTacticsView;

        /// <summary>詳細カードビュー</summary>
        DetailCardView _detailCardView;


        /// <summary>ログビュー</summary>
        public ILogView LogView
        {
            get
            {
                return _logView;
            }
        }

        /// <summary>背景ビュー</summary>
        BackgroundView backgroundView;

        /// <summary>メインコンテナ</summary>
        HtmlElement container;

        WindowLayoutView windowLayoutView;

        public WindowLayoutView WindowLayoutView
        {
            get
            {
                return this.windowLayoutView;
            }
        }

        /// <summary>コントロールレイアウトビュー</summary>
        ControlLayoutView controlLayoutView;
        public ControlLayoutView ControlLayout
        {
            get
            {
                return this.controlLayoutView;
            }
        }

        /// <summary>色彩バランスビュー</summary>
        ColorBalanceView colorBalanceView;

        /// <summary>ページメッセージビュー</summary>
        PageMessageView pageMessageView;

        /// <summary>パーティータグリード</summary>
        PartyTagView partyTagView;

        MainPanelView mainPanelView;

        public MainPanelView MainPanelView
        {
            get
            {
                return this.mainPanelView;
            }
        }

        SystemMessageView systemMessageView;

        public ISystemMessageView SystemMessageView
        {
            get
            {
                return this.systemMessageView;
            }
        }

        /// <summary>ゲスト用キャラタグリード</summary>
        GuestTagView guestTagView;

        /// <summary>一時ログビュー</summary>
        TemporaryLogView temporaryLogView;

        /// <summary>手札ビュー</summary>
        CardHandView cardHandView;

        /// <summary>通知ビュー</summary>
        NotifyView notifyView;

        public INotifyView NotifyView
        {
            get
            {
                return notifyView;
            }
        }

        /// <summary>パーティータグビュー</summary>
        public PartyTagView PartyTagView
        {
            get
            {
                return this.partyTagView;
            }
        }

        /// <summary>ゲスト用キャラタグビュー</summary>
        public GuestTagView GuestTagView
        {
            get
            {
                return this.guestTagView;
            }
        }

        /// <summary>色彩バランスビュー</summary>
        public ColorBalanceView ColorBalanceView
        {
            get
            {
                return this.colorBalanceView;
            }
        }

        /// <summary>ページメッセージビュー</summary>
        public PageMessageView PageMessageView
        {
            get
            {
                return this.pageMessageView;
            }
        }

        /// <summary>盤面ビュー</summary>
        BoardView GetActualBoardView()
        {
            // The board view belongs to controlLayoutView and is read on every call rather than
            // cached. BoardView, FocusBoard and JoinBoard all go through here.
            return this.controlLayoutView.BoardView;
        }

        /// <summary>盤面ビュー</summary>
        public IBoardView BoardView
        {
            get
            {
                return GetActualBoardView();
            }
        }

        /// <summary>連絡板ビュー</summary>
        public IRoomView RoomView
        {
            get
            {
                // Walks four nested views, so each link must already exist when this is read.
                return MainPanelView.CommunityView.RoomView.ManagerView.RoomWindowView;
            }
        }

        /// <summary>一時ログビュー</summary>
        public TemporaryLogView TemporaryLogView
        {
            get
            {
                return this.temporaryLogView;
            }
        }

        /// <summary>戦術ビュー</summary>
        public TacticsView TacticsView
        { get; set; }

        /// <summary>
        /// Gets the joined board in JoinBoard and gets its default-panel button updated whenever
        /// MainPanelView changes its default panel.
        /// </summary>
        BoardInfoView boardInfoView;

        AdView adView;

        public IAdView AdView
        {
            get
            {
                return this.adView;
            }
        }

        HtmlElement detailPreview;

        HtmlElement cardContainer;

        /// <summary>
        /// Host element for _logView, which is created in code rather than found in the markup.
        /// </summary>
        HtmlElement divLog;

        FooterView footerView;

        /// <summary>ビューをバインドするルートビュー</summary>
        public LayoutRootView()
        {
            // Registration comes first, so UserDataManager.MainView already points at this
            // instance while the children are looked up and the view model is built.
            UserDataManager.MainView = this;

            // The child fields must be filled before the lines below use systemMessageView,
            // footerView, notifyView and MainPanelView.
            InitializeComponent();

            // Hidden at first. It becomes visible only through ShowLogView, either called directly
            // or via footer index 0.
            this._logView = new LogView();
            this._logView.Visibility = Visibility.Collapsed;
            this.Add(_logView, this.divLog);
            this.systemMessageView.Visibility = Visibility.Collapsed;
            footerView.SelectionChanged += _footerView_SelectionChanged;

            // These two subscriptions are the ones detached again in LayoutRootView_Unloaded.
            UserDataManager.CharacterChanged += UserDataManager_CharacterChanged;
            UserDataManager.BoardNavigator.Navigated += BoardNavigator_Navigated;

            Unloaded += LayoutRootView_Unloaded;
            Loaded += LayoutRootView_Loaded;

            // Created before MainViewModel receives this view. GetFrontTacticsViewModel and the
            // event timers also depend on it.
            this.TacticsView = new TacticsView();

            _mainViewModel = new QuestNotesCommon.ViewModel.MainViewModel(this);
            MainPanelView.DefaultPanelChanged += MainPanelView_DefaultPanelChanged;
            this.notifyView.NotifyViewModel.Added += NotifyViewModel_Added;

            UserDataManager.OperateContext.OperatingCharacterChanged += OperateContext_OperatingCharacterChanged;
        }

        void InitializeComponent()
        {
            backgroundView = FindControl<BackgroundView>("backgroundView");
            container = FindElement("container");
            controlLayoutView = FindControl<ControlLayoutView>("controlLayoutView");
            colorBalanceView = FindControl<ColorBalanceView>("colorBalanceView");
            pageMessageView = FindControl<PageMessageView>("pageMessageView");
            partyTagView = FindControl<PartyTagView>("partyTagView");
            guestTagView = FindControl<GuestTagView>("guestTagView");
            temporaryLogView = FindControl<TemporaryLogView>("temporaryLogView");
            cardHandView = FindControl<CardHandView>("cardHandView");
            windowLayoutView = FindControl<WindowLayoutView>("windowLayoutView");
            mainPanelView = FindControl<MainPanelView>("mainPanelView");
            adView = FindControl<AdView>("adView");
            boardInfoView = FindControl<BoardInfoView>("boardInfoView");
            systemMessageView = FindControl<SystemMessageView>("systemMessageView");
            notifyView = FindControl<NotifyView>("notifyView");
            detailPreview = FindElement("detailPreview");
            cardContainer = FindElement("cardContainer");
            divLog = FindElement("divLog");
            footerView = FindControl<FooterView>("footerView");
        }

        /// <summary>
        /// Clicking inside the detail card closes it. The root view is looked up through the client
        /// UserDataManager instead of using this.
        /// </summary>
        void Container_Clicked(object sender, HtmlElementEventArgs e)
        {
            QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().HidePreview();
        }

        /// <summary>
        /// While another character's tactics panel is open, its view model is in front. Otherwise
        /// the user's own TacticsView is.
        /// </summary>
        public TacticsItemsViewModel GetFrontTacticsViewModel()
        {
            if (this._otherTacticsView != null)
            {
                return this._otherTacticsView.ViewModel;
            }
            else
            {
                return this.TacticsView.ViewModel;
            }
        }

        /// <summary>
        /// Outside an active scene a change of operating character does not touch the tactics
        /// panels.
        /// </summary>
        void OperateContext_OperatingCharacterChanged(object sender, EventArgs e)
        {
            if (UserDataManager.IsActiveScene)
            {
                ShowManipulateTacticsView(UserDataManager.OperateContext.GetCharacter());
            }
        }

        /// <summary>指定した戦術ビューはシーンに合わせて表示する。</summary>
        /// <param name="character"></param>
        public void ShowManipulateTacticsView(Character character)
        {
            // 表示されていた操作するキャラクターの戦術ビューを閉じる。
            if (this._otherTacticsView != null)
            {
                // Closing the previous panel first keeps at most one other-character tactics panel
                // open.
                PanelContainer.Instance.Close(_otherTacticsView);
                this._otherTacticsView = null;
            }

            // A reference comparison: any character other than the user's own gets a separate
            // OtherTacticsPanelView.
            if (character != UserDataManager.Character)
            {
                // 操作するキャラクターの戦術パネルを表示する。
                var view = new OtherTacticsPanelView(character);
                this._otherTacticsView = view;
                PanelContainer.Instance.Replace(_otherTacticsView);
                // The handler captures view, so an older panel that unloads after a newer one has
                // opened does not clear the newer reference.
                _otherTacticsView.Unloaded += (s, e) =>
                {
                    if (view == _otherTacticsView)
                    {
                        _otherTacticsView = null;
                    }
                };
            }
            else
            {
                // For the user's own character, the panel is shown only while nothing is plotted.
                // Once plotted, the manual-plot context is set instead, with true in every tactics
                // mode except ImmediatelyExecutable.
                if (!this.TacticsView.ViewModel.IsPlotted)
                {
                    PanelContainer.Instance.Replace(this.TacticsView);
                }
                else
                {
                    UserDataManager.ActionManager.SetOperationContextForManualPlot(UserDataManager.ActionManager.TacticsMode != TacticsMode.ImmediatelyExecutable);
                }
            }
        }

        void NotifyViewModel_Added(object sender, QuestNotesCommon.Extend.EventArgs<QuestNotesCommon.ViewModel.NotifySystemMessage> e)
        {
            // Only notifications of type Message are copied into the log. Other icon types are
            // ignored here.
            if (e.Value.NotifyIconType == NotifyIconType.Message)
            {
                this._logView.OnMessageReceived(e.Value.Character, e.Value.Content);
            }
        }

        void MainPanelView_DefaultPanelChanged(object sender, QuestNotesCommon.Extend.EventArgs<HtmlControlBase> e)
        {
            this.boardInfoView.SetDefaultPanelShowButton(e.Value);
        }

        void InitializeNavigateWindow()
        {
            // A fresh window is made on every reset. Show is called while it is collapsed, so it
            // stays hidden until ShowWaitingWindow.
            _navigationWaitngWindow = new WindowView<WaitingWindowView>();
            // The window's cancel button cancels the pending board navigation.
            this._navigationWaitngWindow.WindowContent.Canceled += WindowContent_Canceled;
            this._navigationWaitngWindow.Visibility = Visibility.Collapsed;
            this._navigationWaitngWindow.Show();
        }

        void LayoutRootView_Loaded(object sender, EventArgs e)
        {
            UserDataManager.TriggeredVisibleManager.Start();
            // The DataContext is bound to the current character before board loading begins.
            DataContext = UserDataManager.Character;
            UserDataManager.BoardNavigator.StartLoad();
        }

        void WindowContent_Canceled(object sender, EventArgs e)
        {
            UserDataManager.BoardNavigator.Cancel();
        }

        void LayoutRootView_Unloaded(object sender, EventArgs e)
        {
            UserDataManager.TriggeredVisibleManager.Stop();
            UserDataManager.CharacterChanged -= UserDataManager_CharacterChanged;
            UserDataManager.BoardNavigator.Navigated -= BoardNavigator_Navigated;
        }

        void BoardNavigator_Navigated(object sender, QuestNotesCommon.Extend.EventArgs<NavigateCommand> e)
        {
            ResetBoardView(e.Value);
        }

        void UserDataManager_CharacterChanged(object sender, EventArgs e)
        {
            // A null character keeps the previous DataContext instead of clearing it.
            if (UserDataManager.Character == null)
                return;

            this.DataContext = UserDataManager.Character;
        }

        void _footerView_SelectionChanged(object sender, EventArgs e)
        {
            // Index 0 is the log tab. Any other selection, including none, re-enables the default
            // panel.
            if (this.footerView.SelectedIndex == 0)
            {
                ShowLogView();
                return;
            }
            this.MainPanelView.IsEnableDefaultPanel = true;
            // The selected index can be null. With the log visible and the selection cleared, the
            // log hides and the default panel returns. Otherwise the index goes to ShowMainPanel,
            // so selecting 2 calls ShowMainPanel(2).
            if (_logView.Visibility == Visibility.Visible && this.footerView.SelectedIndex == null)
            {
                this._logView.Visibility = Visibility.Collapsed;
                this.MainPanelView.ShowDefaultPanel();
            }
            else
            {
                this._logView.Visibility = Visibility.Collapsed;
                this.MainPanelView.ShowMainPanel(this.footerView.SelectedIndex);
            }
        }

        /// <summary>ログ画面を表示する。</summary>
        public void ShowLogView()
        {
            // The default panel is disabled, then the main panels are closed, then the log is
            // shown, so no panel remains over the log.
            this.MainPanelView.IsEnableDefaultPanel = false;
            this.MainPanelView.Close();
            this._logView.Visibility = Visibility.Visible;
        }

        /// <summary>劇作完了ビューを表示する。</summary>
        public void ShowClearQuestView()
        {
            var view = new WindowView<QuestCompletionView>();
            view.Show();
        }

        /// <summary>ゲームオーバービューを表示する。</summary>
        public void ShowGameOverView()
        {
            // Waits 500 ms, then builds the game-over window on the dispatcher.
            UserDataManager.AsyncContext
                .Delay(TimeSpan.FromMilliseconds(500))
                .ContinueWithOnDispatcher(p =>
                {
                    var view = new WindowView<GameOverWindowView>();
                    view.Show();
                });
        }

        /// <summary>
        /// 詳細カードを表示する。
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isRight"></param>
        public void ShowPreview(IDetailData data, bool isRight)
        {
            // The "right" class places the card container on the right for this preview only. It
            // is reset on every call.
            if (isRight)
            {
                this.cardContainer.AddCssClass("right");
            }
            else
            {
                this.cardContainer.RemoveCssClass("right");
            }

            // Any existing card is removed first, so at most one detail card is shown.
            this.HidePreview();

            this._detailCardView = new DetailCardView();
            this._detailCardView.DetailData = data;
            // Clicking the card's container closes it again through Container_Clicked.
            _detailCardView.Container.Clicked += Container_Clicked;
            this._detailCardView.Refresh();
            this.Add(this._detailCardView, cardContainer);
        }

        /// <summary>
        /// 現在ある場合、詳細カードを非表示にする。
        /// </summary>
        public void HidePreview()
        {
            if (this._detailCardView != null)
            {
                this.Remove(this._detailCardView);
                this._detailCardView = null;
            }
        }

        /// <summary>
        /// 背景の画像を変更する
        /// </summary>
        /// <param name="filePath">ファイルのパス</param>
        /// <returns></returns>
        public System.Threading.Tasks.Task<bool> SetBackgroundImage(string filePath)
        {
            return backgroundView.SetBackgroundImage(filePath);
        }

        public bool IsEnabledBoardByCommand { get; set; }

        public bool IsEnabledBoard { get; set; }

        /// <summary>
        /// All three must hold. JoinBoard sets IsEnabledBoardByCommand, OnStartEvent and OnEndEvent
        /// toggle IsEnabledBoard, and a pending navigate request blocks it.
        /// UserDataManager.Character must not be null.
        /// </summary>
        public bool IsActualEnabled
        {
            get
            {
                return IsEnabledBoardByCommand && IsEnabledBoard && !UserDataManager.Character.CharacterBase.PlayerCharacter.IsNavigateRequesting();
            }
        }

        public IList<ITalkView> TalkViews
        {
            get
            {
                return _logView.GetTalkViews();
            }
        }

        /// <summary>ロード画面を表示する。</summary>
        public void ShowWaitingWindow(bool canCancel)
        {
            // Cancel visibility is set again on each call. AdjustTop runs only after the window is
            // visible.
            this._navigationWaitngWindow.WindowContent.CancelButtonVisibility = canCancel ? Visibility.Visible : Visibility.Collapsed;
            this._navigationWaitngWindow.Visibility = Visibility.Visible;
            this._navigationWaitngWindow.AdjustTop();
        }

        /// <summary>劇作に参加する。</summary>
        public void ShowQuestWindow(string scenarioId)
        {
            var view = new WindowView<QuestWindowView>();
            view.WindowContent.ViewModel.IsInvited = true;
            view.WindowContent.ViewModel.ScenarioId = scenarioId;
            view.Show();
        }

        /// <summary>メール受取ビューを表示する。</summary>
        public void ShowMailView(Mail mail)
        {
            MainPanelView.MailView.MailReceiveView.Show(mail);
        }

        /// <summary>ロード画面を閉じる。</summary>
        public void CloseWaitingWindow()
        {
            this._navigationWaitngWindow.Visibility = Visibility.Collapsed;
        }

        /// <summary>盤面に参加する。</summary>
        public void JoinBoard(QuestNotesCommon.Model.Entity.Board board)
        {
            // 連絡板もロードする
            if (board == null)
                return;

            // The default panel is cleared before the view model initializes. If
            // InitializeJoinedView fails, the board command flag stays as it was and nothing below
            // runs.
            MainPanelView.DefaultPanel = null;

            if (!_mainViewModel.InitializeJoinedView(board))
            {
                return;
            }

            this.IsEnabledBoardByCommand = true;

            this.boardInfoView.SetBoard(UserDataManager.BoardData, board);

            MainPanelView.CommunityView.BoardView.SetBoard(board);
            MainPanelView.CommunityView.RoomView.SetBoard(board);
            // Board view visibility follows BoardData.IsVisibleBoard and is applied before the
            // board is set.
            this.GetActualBoardView().Visibility = VisibilityUtility.ToVisible(UserDataManager.BoardData.IsVisibleBoard);
            this.GetActualBoardView().SetBoard(board);
            this._logView.IsChatEnabled = true;
            // Party tags are refreshed only when the character differs from the one seen on the
            // previous join.
            if (this._currentCharacter != UserDataManager.Character)
            {
                this._currentCharacter = UserDataManager.Character;
                this.partyTagView.Refresh();
            }
            // Removing before adding keeps one subscription per handler, however many times
            // JoinBoard runs for the same character.
            UserDataManager.Character.PropertyChanged -= Character_PropertyChanged;
            UserDataManager.Character.PropertyChanged += Character_PropertyChanged;
            UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged -= PlayerCharacter_PropertyChanged;
            UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged += PlayerCharacter_PropertyChanged;
        }

        void PlayerCharacter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to the player character's Room brings the room manager panel to the front
            // and refreshes the room view.
            if (e.IsPropertyOf(Capitalize.With("Room")))
            {
                PanelContainer.Instance.Replace(MainPanelView.CommunityView.RoomView.ManagerView);
                MainPanelView.CommunityView.RoomView.Refresh();
            }
        }

        void Character_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change of Party joins or leaves in the party view, depending on whether Party is
            // now null. The tags are refreshed in both cases.
            if (e.IsPropertyOf(Capitalize.With("Party")))
            {
                if (UserDataManager.Character.Party != null)
                {
                    MainPanelView.CommunityView.PartyView.JoinParty();
                }
                else
                {
                    MainPanelView.CommunityView.PartyView.LeaveParty();
                }
                this.partyTagView.Refresh();
            }
        }

        /// <summary>指定した位置をフォーカスする。</summary>
        public void FocusBoard(Location location)
        {
            GetActualBoardView().FocusLocation(location);
        }

        /// <summary>システムメッセージを表示する。</summary>
        public void ShowSystemMessage(string content)
        {
            this.SystemMessageView.ViewModel.ShowMessage(content, 5000);
        }

        /// <summary>各種イベント開始時</summary>
        public void OnStartEvent()
        {
            // The board is disabled for the whole event. The tactics timer stops only in
            // Simultaneity and ImmediatelyExecutable modes.
            IsEnabledBoard = false;
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Simultaneity || UserDataManager.ActionManager.TacticsMode == TacticsMode.ImmediatelyExecutable)
            {
                TacticsView.StopTimer();
            }
        }

        /// <summary>各種イベント終了時</summary>
        public void OnEndEvent()
        {
            // Reverses OnStartEvent. In the same two modes it also clears the operating character
            // after the timer restarts.
            IsEnabledBoard = true;
            this.pageMessageView.Visibility = Visibility.Collapsed;
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Simultaneity || UserDataManager.ActionManager.TacticsMode == TacticsMode.ImmediatelyExecutable)
            {
                TacticsView.StartTimer();
                UserDataManager.OperateContext.SetCharacter(null);
            }

        }

        /// <summary>現在はパーティーに参加していないキャラクターのログを追加する。</summary>
        public void ShowCharacterTag(Character character, MessageLog message)
        {
            // The message is optional. The guest tag is added only for characters outside the
            // user's party, whether or not a message was given.
            if (message != null)
            {
                character.Speak(message);
            }
            if (!UserDataManager.Character.IsSamePartyWith(character.Id))
            {
                this.guestTagView.AddCharacterTag(character);
            }
        }

        /// <summary>盤面切り替え用にUIを無効化する</summary>
        internal void ResetBoardView(NavigateCommand command)
        {
            // The window layout is cleared before the new waiting window is made, and the panels
            // close before the footer selection is cleared.
            this.WindowLayoutView.ClearWindow();
            this.InitializeNavigateWindow();
            MainPanelView.DefaultPanel = null;
            MainPanelView.Close();
            // If the log tab (0) was selected it stays selected, because the log view is not
            // hidden here.
            if (this.footerView.SelectedIndex != 0)
            {
                // 閉じたパネルのメニューは選択されていない(ログは開いたまま)
                this.footerView.SelectedIndex = null;
            }
            this.ColorBalanceView.ClearColor();
            this.PageMessageView.Visibility = Visibility.Collapsed;
            TacticsView.StopTimer();
            TacticsView.WaitingWindow.Visibility = Visibility.Collapsed;
            // A null command counts as a full reset. In that case the control layer, the control
            // manager and the tag views are reset as well.
            if (command == null || command.ResetsControl)
            {
                this.controlLayoutView.ClearWithoubBoard();
                UserDataManager.ControlManager.Clear();
                this.partyTagView.Visibility = Visibility.Visible;
                this.guestTagView.Visibility = Visibility.Visible;
                this.colorBalanceView.ClearColor();
            }
        }

        public void ShowTalkView(string characterId)
        {
            // An unknown id returns null and passes the logout check, so only the self check can
            // stop it.
            var character = DataContainerManager.CharacterContainer.Get(characterId);
            if (character != null && character.IsLogin == false)
            {
                // ログアウト中はトークできません。
                this.LogView.AddMessage("ログアウトしているキャラクターとはトークできません。");
                return;
            }
            if (UserDataManager.Character.Id == characterId)
            {
                this.LogView.AddMessage("自分自身とはトークできません。");
                return;
            }

            // Opens the talk for that character, then switches the main area to the log view.
            this._logView.ShowCharacterTalkView(characterId);
            this.ShowLogView();
        }
    }
}
