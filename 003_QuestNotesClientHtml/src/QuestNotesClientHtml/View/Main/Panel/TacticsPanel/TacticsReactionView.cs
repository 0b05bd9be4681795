/*
 * Shows the reaction phase of a tactics round: a timer bar set to 90 seconds, a delay scale, a
 * timeline of the actions being reacted to, and Detail and OK buttons. The timeline is rebuilt
 * each time the view model raises RoundActionDemanded. This view subscribes to that event only
 * once it is loaded, so its DataContext must already be a TacticsItemsViewModel by then. OK is
 * simply re-raised as OKClicked for the owning view to handle.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Main.Panel.SkillPanel;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    public class TacticsReactionView : HtmlControlBase
    {
        HtmlElement container;
        TimerBarView timerBarView;
        private ScaleView scaleView;
        private TimeLineView timeLineView;
        private Button buttonDetail;
        private Button buttonOK;

        public TacticsItemsViewModel ViewModel
        {
            get { return DataContext as TacticsItemsViewModel; }
        }

        public TimerBarView TimerBarView
        {
            get { return timerBarView; }
        }

        public TimeLineView TimeLineView
        {
            get { return timeLineView; }
        }

        public TacticsReactionView()
        {
            this.InitializeComponent();
            this.buttonOK.Clicked += buttonOK_Clicked;
            this.Loaded += this.TacticsReactionView_Loaded;
            this.buttonDetail.Clicked += buttonDetail_Clicked;
            this.timerBarView.TimeSpan = TimeSpan.FromSeconds(90);
        }

        private void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
        {
            if (!IsActionSelected()) return;

            DetailView.Show(ViewModel.SelectedActionData.EffectableData);
        }

        void TacticsReactionView_Loaded(object sender, EventArgs e)
        {
            // Subscribing on load rather than in the constructor relies on DataContext being set
            // by then.
            ViewModel.RoundActionDemanded += ViewModel_RoundActionDemanded;
        }

        private void ViewModel_RoundActionDemanded(object sender, QuestNotesCommon.Extend.EventArgs<IEnumerable<ActionData>> e)
        {
            // The selection is cleared first so Detail cannot open an action from the previous
            // timeline.
            ViewModel.SelectedActionData = null;

            var factory = new DelayOrderedActionFactory();
            var list = factory.WithDelayed(e.Value).ToList();
            if(list.Any())
            {
                var groupsDelayed =
                    list.GroupBy(p => p.Delay).OrderBy(p => p.Key);

                // The number of lanes is the largest count of distinct speeds inside any one delay
                // group. Groups with speeds {5,5,3} and {4} give 2.
                var maxLevel = groupsDelayed.Max(group => group.Select(p => p.ActionData.GetSpeed()).Distinct().Count());

                this.scaleView.SetDelayed(list, maxLevel);
                this.timeLineView.SetCharacterLines(maxLevel);

                foreach (var group in groupsDelayed)
                {
                    // Within a group, the distinct speeds are ranked fastest first, and each
                    // action's lane is the rank of its speed. Speeds 5, 5 and 3 go to lanes 0, 0
                    // and 1.
                    var actions = group.Select(p => p.ActionData.GetSpeed()).Distinct().OrderByDescending(p => p).ToList();
                    foreach (var item in group)
                    {
                        this.timeLineView.AddTimeLineAction(item.ActionData, actions.IndexOf(item.ActionData.GetSpeed()));
                    }
                }
                timeLineView.SetView();
            }
        }

        bool IsActionSelected()
        {
            // With no selection, the user gets a log prompt asking them to pick an action and the
            // caller stops.
            if (ViewModel.SelectedActionData != null) return true;

            UserDataManager.MainView.LogView.AddMessage("アクションを選択してください");
            return false;
        }

        void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnOKClicked(e);
        }

        public event EventHandler OKClicked;

        protected virtual void OnOKClicked(EventArgs e)
        {
            if (OKClicked != null) OKClicked(this, e);
        }
        #region IHtmlControl members

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.timerBarView = this.FindControl<TimerBarView>("timerBarView");
            this.scaleView = this.FindControl<ScaleView>("scaleView");
            this.timeLineView = this.FindControl<TimeLineView>("timeLineView");
            this.buttonDetail = this.FindElement<Button>("buttonDetail");
            this.buttonOK = this.FindElement<Button>("buttonOK");
        }

        #endregion
    }
}
