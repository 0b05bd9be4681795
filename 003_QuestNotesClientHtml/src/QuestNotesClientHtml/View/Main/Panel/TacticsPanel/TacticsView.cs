/*
 * Hosts the tactics panel, switching between an action-planning view and a reaction view that
 * share one TacticsItemsViewModel, and sends the player's choices. StartTimer starts the timer for
 * the current mode. The round ends when the player confirms with OK or the timer elapses. SendData
 * then stops both timers, closes the panel behind a waiting window and sends actions or reactions
 * according to TacticsMode. DemandReaction switches to the reaction view for a new step, Refresh
 * returns to the action view, and cancelling from the waiting window reopens the panel. Each
 * branch reads the mode from UserDataManager.ActionManager.TacticsMode at the time it runs.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Extend;
using QuestNotesClientHtml.Manager;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UserDataManager = QuestNotesCommon.Manager.UserDataManager;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    public class TacticsView : HtmlControlBase
    {
        TacticsActionView _actionView;
        TacticsReactionView _reactionView;

        HtmlElement container;

        public TacticsItemsViewModel ViewModel { get; set; }

        public WindowView<WaitingWindowView> WaitingWindow { get; set; }

        public TacticsView()
        {
            this.InitializeComponent();

            this.ViewModel = new TacticsItemsViewModel();
            // Any change to the planned actions, clears included, makes the panel container
            // replace its content with the layout root's TacticsView.
            ViewModel.ActionDatas.CollectionChanged += ActionDatas_CollectionChanged;
            AddActionView();
            this.AddReactionVeiw();

            CreateWaitWindowView();
            this.DataContext = this.ViewModel;
        }

        void ActionDatas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            PanelContainer.Instance.Replace(QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().TacticsView);
        }

        private void CreateWaitWindowView()
        {
            // The waiting window is shown once here but kept hidden. Its Cancel event is wired
            // once, and CloseAndWait and Show later only toggle its Visibility.
            WaitingWindow = new WindowView<WaitingWindowView>();
            WaitingWindow.Visibility = Visibility.Hidden;
            WaitingWindow.Show();
            WaitingWindow.WindowContent.Canceled += WindowContent_Canceled;
        }

        void AddReactionVeiw()
        {
            this._reactionView = new TacticsReactionView();
            // Both child views share one OK handler and one timeout handler, so the confirm logic
            // branches on TacticsMode, not on which view raised the event.
            this._reactionView.OKClicked += actionView_OKClicked;
            this._reactionView.TimerBarView.Elapsed += TimerBarView_Elapsed;
            this._reactionView.Visibility = Visibility.Hidden;
            this.Add(this._reactionView);
        }
        
        void TimerBarView_Elapsed(object sender, EventArgs e)
        {
            SendData();
        }

        void AddActionView()
        {
            this._actionView = new TacticsActionView();
            this._actionView.ActionAdded += _actionView_ActionAdded;
            this._actionView.OKClicked += actionView_OKClicked;
            this._actionView.TimerBarView.Elapsed += TimerBarView_Elapsed;
            this.Add(this._actionView);
        }

        void _actionView_ActionAdded(object sender, QuestNotesCommon.Extend.EventArgs<ActionDataBase> e)
        {
            this.ViewModel.AddAction(e.Value);
        }

        void actionView_OKClicked(object sender, EventArgs e)
        {
            // Confirmation asks for the AP and SP the current mode needs; the send itself happens
            // only in the continuation.
            ViewModel.ConfirmSend(GetRequreAP(), GetRequreSP()).ContinueWithIfOnDispatcher(p =>
            {
                if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
                {
                    // When timers are enabled, a timer that is not running has either never
                    // started or already been stopped by SendData, for example after a timeout. In
                    // that case the confirmation sends nothing, so the round is not sent twice.
                    if (!this._actionView.TimerBarView.IsRunning && this.ViewModel.IsEnableTimer())
                    {
                        return;
                    }
                }
                else if (!this._reactionView.TimerBarView.IsRunning && this.ViewModel.IsEnableTimer())
                {
                    return;
                }
                this.SendData();
            });
        }

        private int GetRequreSP()
        {
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
            {
                return this.ViewModel.ActionViewItems.Sum(p => p.GetRequireSP());
            }
            else
            {
                // In reaction mode nothing is charged at step 0; from step 1 on, the SP of the
                // reactions placed on the timeline is summed.
                if (ViewModel.Step > 0)
                {
                    return this._reactionView.TimeLineView.GetReactionDatas().Sum(p => p.SP);
                }
            }
            return 0;
        }

        private void WindowContent_Canceled(object sender, EventArgs e)
        {
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
            {
                // Cancelling re-enables editing only in action mode; in reaction mode the action
                // view stays disabled.
                ChangeEnableAction(true);
            }
            ViewModel.Cancel();
            PanelContainer.Instance.Open(this);
        }

        private int GetRequreAP()
        {
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
            {
                return this.ViewModel.ActionViewItems.Sum(p => p.GetRequireAP());
            }
            else
            {
                // Same rule as GetRequreSP, summing AP instead.
                if (ViewModel.Step > 0)
                {
                    return this._reactionView.TimeLineView.GetReactionDatas().Sum(p => p.AP);
                }
            }
            return 0;
        }
        
        public void SendData()
        {
            // Both timers are stopped first. Stop clears IsRunning, so a late elapse is ignored
            // and cannot call SendData again during this send.
            StopTimer();

            this.CloseAndWait();
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
            {
                this.ChangeEnableAction(false);

                this.ViewModel.SendAction();
            }
            else if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Reaction)
            {
                // The reactions placed on the timeline are copied into the view model just before
                // sending, together with the choice in IsToActionCancel.
                this.ViewModel.ReactionDatas = this._reactionView.TimeLineView.GetReactionDatas().ToObservableCollection();
                this.ViewModel.SendReaction(ViewModel.IsToActionCancel);
            }
        }

        public void Refresh()
        {
            this.ViewModel.Clear();
            this.ViewModel.UpdateState();
            if (this.IsLoaded)
            {
                this._actionView.Visibility = Visibility.Visible;
                this._reactionView.Visibility = Visibility.Hidden;
                this.ChangeEnableAction(true);
            }
        }

        public void CloseAndWait()
        {
            this.ViewModel.SelectedActionData = null;
            // The waiting window appears only when more than one original, logged-in character is
            // attending. With a single such player, the panel just closes.
            if(UserDataManager.Scene.GetAttendCharacters(false,false).Where(p=>p.IsOriginal && p.IsLogin).Count() > 1)
            {
                this.WaitingWindow.Visibility = Visibility.Visible;
            }
            PanelContainer.Instance.Close(this);
        }

        internal void SetBeforeAction(string beforeAction)
        {
            // Clearing empties the display list through the collection handlers even when the JSON
            // yields no list. A null result skips both AddBeforeAction and CloseAndWait.
            this.ViewModel.ActionDatas.Clear();
            var list = SerializeUtility.DeserializeJson<List<ActionData>>(beforeAction);
            if (list != null)
            {
                this.ViewModel.AddBeforeAction(list);
                this.CloseAndWait();
            }
        }

        internal void DemandReaction(IEnumerable<ActionData> actionDatasDemanded)
        {
            this.ViewModel.UpdateState();
            this.ChangeEnableAction(false);
            this.ViewModel.IsToActionCancel = false;
 
            // The step list must be set before LoadReactionItems, because that call raises
            // RoundActionDemanded with this list and so rebuilds the reaction timeline.
            this.ViewModel.SetActionDataStepList(actionDatasDemanded);
            this.ViewModel.LoadReactionItems();

            _actionView.Visibility = Visibility.Hidden;
            _reactionView.Visibility = Visibility.Visible;
            this.Show();

            // The timer starts last, after the reaction view is visible and the panel is shown.
            StartTimer();
        }

        void Show()
        {
            this.WaitingWindow.Visibility = Visibility.Hidden;
            // The waiting window's Cancel button is made visible again for the next wait.
            this.WaitingWindow.WindowContent.CancelButtonVisibility = Visibility.Visible;

            PanelContainer.Instance.Replace(this);
        }

        internal void ShowRestoreTimer()
        {
        }
        
        internal void ChangeEnableAction(bool isEnabled)
        {
            ViewModel.IsActionEditable = isEnabled;
            _actionView.ChangeButtonEnable(isEnabled);
        }

        public void StartTimer()
        {
            // While a main event runs, editing is disabled and no timer starts in either mode.
            if (UserDataManager.EventManager.HasMainEvent)
            {
                ChangeEnableAction(false);
                return;
            }

            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
            {
                ChangeEnableAction(true);
                // In action mode, editing is enabled even when timers are off; the timer tutorial
                // is shown only when the timer is used.
                if (ViewModel.IsEnableTimer())
                {
                    TutorialUtility.ShowTutorial(TutorialType.ActionTimer);
                    
                    this._actionView.TimerBarView.Reset();
                    this._actionView.TimerBarView.Start();
                }
            }
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Reaction && ViewModel.IsEnableTimer())
            {
                this._reactionView.TimerBarView.Reset();
                this._reactionView.TimerBarView.Start();
            }
        }
        
        public void StopTimer()
        {
            this._reactionView.TimerBarView.Stop();
            this._actionView.TimerBarView.Stop();
        }
        
        #region IHtmlControl members

        void InitializeComponent()
        {
            this.container = this.FindElement("container");
        }

        internal void SelectReaction(string characterId)
        {
        }

        #endregion
    }
}
