/*
 * Builds the reaction-mode timeline: one TimeLineItemView per character in initiative order, each
 * holding that character's action items. SetCharacterLines creates the lines, AddTimeLineAction
 * routes actions to a line by character id, and SetView attaches the lines to the page. Selecting
 * an action in any line moves the board's target line and updates the view model and the target
 * request. Reactions announced by the view model are paired with the matching action item by id,
 * and GetReactionDatas gathers them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Model;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using PhoneGapSharpCore;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Board;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
	public class TimeLineView : HtmlControlBase
	{
		public TacticsItemsViewModel ViewModel { get { return DataContext as TacticsItemsViewModel; } }

		private List<TimeLineItemView> _items;
		public List<TimeLineItemView> Items { get { return _items; } }

		private HtmlElement container;

		public TimeLineView()
		{
			InitializeComponent();
			_items = new List<TimeLineItemView>();
			
			Loaded += TimeLineView_Loaded;
		}

		private void TimeLineView_Loaded(object sender, EventArgs e)
		{
			// The view model is read from DataContext when Loaded fires, not in the constructor.
			ViewModel.ReactionAdded += ViewModel_ReactionAdded;
		}

		void ViewModel_ReactionAdded(object sender, EventArgs<ReactionData> e)
		{
			AddAction(e.Value);
		}

		private void AddAction(ReactionData reaction)
		{
			// Searches every line for an action whose Id equals the reaction's ActionId; with no
			// match the reaction is dropped.
			var actionViewItem = _items.SelectMany(p => p.ViewModel.ActionViewItems).Where(p => p.ActionData.Id == reaction.ActionId).FirstOrDefault();
			if (actionViewItem != null)
			{
				// Setting ReactionData also updates the item's reaction name and thumbnail.
				actionViewItem.ReactionData = new TacticsActionItem(reaction);
			}
		}

		public void SetCharacterLines(int speedDistinct)
		{
			// Clearing both the children and the list makes repeated calls rebuild rather than
			// append; the new lines reach the page only when SetView runs.
			Clear();
			_items.Clear();
			foreach (Character character in UserDataManager.ActionManager.GetCharactersOrderByInitiative())
			{
				var timeLineItem = new TimeLineItemView(character, speedDistinct);
				timeLineItem.SelectedActionChanged += (s, e) => OnSelectedActionChanged(e.Value);
				_items.Add(timeLineItem);
			}
		}

		void OnSelectedActionChanged(IActionData selectedAction)
		{
			// The previous action's target line is hidden before the selection switches.
			if (ViewModel.SelectedActionData != null)
			{
				var actionUser = UserDataManager.Scene.GetBoardObject(ViewModel.SelectedActionData.CharacterId);
				if (actionUser != null)
				{
					actionUser.View.HideTargetLine(ViewModel.SelectedActionData.Location);
				}
			}

			ViewModel.SelectedActionData = selectedAction;
			// The selection is stored both in the view model and in the action manager's target
			// request.
			UserDataManager.ActionManager.TargetRequest.TargetAction = selectedAction;

			var user = UserDataManager.Scene.GetBoardObject(selectedAction.CharacterId);
			if (user != null)
			{
				user.View.ShowTargetLine(selectedAction.Location);
			}
		}

		public void AddTimeLineAction(ActionData actionData, int speedIndex)
		{
			// An action whose character has no line is ignored.
			var timeLineItem = _items.Where(p => p.ViewModel.Character.Id == actionData.CharacterId).FirstOrDefault();
			if (timeLineItem != null)
			{
				timeLineItem.AddTimeLineAction(actionData, speedIndex);
			}
		}

		public void SetView()
		{
			foreach (var item in _items)
			{
				Add(item);
			}
		}

		public IEnumerable<ReactionData> GetReactionDatas()
		{
			// Only items with a paired reaction are returned; a paired item whose action data is
			// not ReactionData yields null.
			return _items.SelectMany(p => p.ViewModel.ActionViewItems)
				.Where(p => p.ReactionData != null)
				.Select(p => p.ReactionData.ActionData as ReactionData);
		}

		private void InitializeComponent()
		{
			container = FindElement("container");
		}
	}
}
