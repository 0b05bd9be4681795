/*
 * Builds a temporary panel for one character that shows either a reaction editor or an action
 * editor, chosen by the action manager's tactics mode when the panel loads. The constructor sets a
 * TacticsItemsViewModel as the data context, and both child views work against it. When either
 * child's OK is clicked, the panel sends the collected data according to the current mode, closes
 * itself in its parent PanelContainer and marks itself as sent.
 */
using System;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
	public class OtherTacticsPanelView : HtmlControlBase, ITemporaryPanel
	{
		public bool IsSended { get; set; }
		public TacticsItemsViewModel ViewModel { get; set; }
		private TacticsReactionView _reactionView;
		private HtmlElement container;

		public OtherTacticsPanelView(Character character)
		{
			InitializeComponent();
			Loading += OtherTacticsPanelView_Loading;
			ViewModel = new TacticsItemsViewModel();
			ViewModel.Character = character;
			DataContext = ViewModel;
		}

		private void OtherTacticsPanelView_Loading(object sender, EventArgs e)
		{
			// In reaction mode the view model's state, step list and reaction items are all
			// prepared before the reaction view is added, so the view binds to filled data.
			if(UserDataManager.ActionManager.TacticsMode == TacticsMode.Reaction)
			{
				var reactionView = new TacticsReactionView();
				reactionView.OKClicked += control_OKClicked;
				ViewModel.UpdateState();
				ViewModel.SetActionDataStepList(UserDataManager.ActionManager.Round.Step.ActionDataStepList);
				ViewModel.LoadReactionItems();
				Add(reactionView);
				// Kept so the OK handler can read reaction data back from its timeline.
				_reactionView = reactionView;
			}
			else
			{
				var control = new TacticsActionView();
				// Each action added in the action view is forwarded into the view model.
				control.ActionAdded += control_ReactionAdded;
				control.OKClicked += control_OKClicked;
				Add(control);
			}
		}


		void control_ReactionAdded(object sender, EventArgs<ActionDataBase> e)
		{
			ViewModel.AddAction(e.Value);
		}

		void control_OKClicked(object sender, EventArgs e)
		{
			if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
			{
				ViewModel.SendAction();
			}
			else if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Reaction)
			{
				// Reactions are collected from the timeline's items, not from the view model, and
				// they replace ViewModel.ReactionDatas before sending.
				ViewModel.ReactionDatas = _reactionView.TimeLineView.GetReactionDatas().ToObservableCollection();
				ViewModel.SendReaction(ViewModel.IsToActionCancel);
			}

			// The panel closes and IsSended is set only after the send call returns.
			FindParent<PanelContainer>().Close(this);

			this.IsSended = true;
		}

		private void InitializeComponent()
		{
			container = FindElement("container");
		}
	}
}
