/*
 * Rebuilds a round's action and reaction plots from round data fetched from the server. Restore
 * queues the fetch and returns a task that finishes only when the whole restore does. When the
 * data arrives, the code waits for character loading to settle, then switches to Action mode and
 * clears the plots the data will refill. Actions are restored next, and reactions only after every
 * action task has finished, because reactions are set on the round's Step. Characters without data
 * get either an empty plot or a newly created action or reaction, depending on the mode and the
 * board state.
 */
namespace QuestNotesCommon.Model.Action
{
	using System.Linq;
	using QuestNotesCommon.Extend;
	using QuestNotesCommon.DataContainer;
	using QuestNotesCommon.Manager;
	using QuestNotesCommon.Model.Action.Plot;
	using System.Threading.Tasks;
	using QuestNotesCommon.Model.Entity;
	using System.Collections.Generic;

	public class RoundRestorer
	{
		/// <summary>
		/// Completed with true after the reaction tasks finish; it is the task that Restore hands
		/// out.
		/// </summary>
		private TaskCompletionSource<bool> _task;
		private Round _round;
		private TacticsMode _mode;

		public RoundRestorer(Round round, TacticsMode mode)
		{
			_round = round;
			_mode = mode;
			_task = new TaskCompletionSource<bool>();
		}

		public Task Restore()
		{
			UserDataManager.AsyncContext.RequestAsync(() =>
			{
				UserDataManager.QuestNotesClient.GetRoundDataAsync(UserDataManager.UserToken, OnGetRoundData);
			}, false);

			return _task.Task;
		}

		private void OnGetRoundData(IEnumerable<RoundData> roundDatas)
		{
			// Only the character-load monitor is awaited, so restoring never starts while
			// characters are still loading.
			var characterLoadTaskList = new List<Task>();
			characterLoadTaskList.Add(UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll());
			UserDataManager.AsyncContext.WhenAll(characterLoadTaskList).ContinueWithOnDispatcher(_ => RestoreRound(roundDatas));
		}

		private void RestoreRound(IEnumerable<RoundData> roundDatas)
		{
			UserDataManager.ActionManager.TacticsMode = TacticsMode.Action;

			_round.InitializeItemList();
			// Only plots whose character has action data are cleared here; plots without data keep
			// their contents until SetRemainPlots handles them.
			foreach (var plot in _round.PlotItems.Where(p => !IsNotSetAction(p, roundDatas))) {
				plot.ActionDatas = null;
			}
			foreach (var plot in _round.Step.PlotItems.Where(p => !IsNotSetReaction(p, roundDatas))) {
				plot.ActionDatas = null;
			}
			// Clearing Step means SetRemainPlots, in Action mode, sets empty plots whenever
			// StepCount is also null.
			UserDataManager.Character.Board.Step = null;

			// ToList runs the lazy iterator at once, so every SetPlotAsync call starts before
			// WhenAll waits on them.
			var taskList = RestoreActions(roundDatas).ToList();

			UserDataManager.AsyncContext.WhenAll(taskList).ContinueWithHandled(task => {
				var setTask = RestoreReaction(roundDatas);

				UserDataManager.AsyncContext.WhenAll(setTask).ContinueWithHandled(p =>
				{
					_task.TrySetResult(true);
				});
			});
		}

		private IEnumerable<Task> RestoreActions(IEnumerable<RoundData> roundDatas)
		{
			foreach (var roundData in roundDatas)
			{
				var character = DataContainerManager.CharacterContainer.Get(roundData.CharacterId);
				if (character == null) continue;
				character.DamageAP = roundData.AP;
				character.Initiative = roundData.Initiative;

				if (roundData.ActionDataList == null) continue;
				foreach (var actionData in roundData.ActionDataList) {
					// Each action is stamped with its owning character's id before it is plotted.
					actionData.CharacterId = roundData.CharacterId;
				}

				IEnumerable<ActionData> actionDatas = roundData.ActionDataList;
				// Zero keeps every action; otherwise only the first ActionCancelStep actions are
				// kept, e.g. four actions with a value of 2 leave the first two.
				if (roundData.ActionCancelStep != 0) {
					actionDatas = actionDatas.Take(roundData.ActionCancelStep);
				}

				yield return _round.SetPlotAsync(roundData.CharacterId, actionDatas);
			}

			// Runs after every SetPlotAsync call has started, though not necessarily finished.
			if (!_round.IsCompleted()) {
				foreach (var task in SetRemainPlots(roundDatas))
				{
					yield return task;
				}
			}
		}

		private IEnumerable<Task> SetRemainPlots(IEnumerable<RoundData> roundDatas)
		{
			foreach (var plot in _round.PlotItems.Where(p => IsNotSetAction(p, roundDatas)).ToList())
			{
				var character = plot.Character;

				if (_mode == TacticsMode.Action)
				{
					// With no step state in Action mode, an empty plot is set instead of creating
					// a new action.
					if (UserDataManager.Character.Board.StepCount == null &&
						UserDataManager.Character.Board.Step == null)
					{
						yield return _round.SetPlotAsync(plot.CharacterId, new List<ActionData>());
						continue;
					}
				}
				yield return UserDataManager.ActionManager.CreateAndAddAction(character);
			}
		}

		private bool IsNotSetAction(ActionPlotItem plot, IEnumerable<RoundData> roundDatas)
		{
			// Only the first entry matching the character is used, so duplicates are ignored; no
			// entry counts as not set.
			var roundData = roundDatas.Where(p => p.CharacterId == plot.CharacterId).FirstOrDefault();
			if (roundData == null)
			{
				return true;
			}

			return roundData.ActionDataList == null;
		}

		private bool IsNotSetReaction(ReactionPlotItem plot, IEnumerable<RoundData> roundDatas)
		{
			var roundData = roundDatas.Where(p => p.CharacterId == plot.CharacterId).FirstOrDefault();
			if (roundData == null)
			{
				return true;
			}

			return roundData.ReactionDataList == null;
		}

		private IEnumerable<Task> RestoreReaction(IEnumerable<RoundData> roundDatas)
		{
			foreach (var roundData in roundDatas)
			{
				if (DataContainerManager.CharacterContainer.Get(roundData.CharacterId) == null) continue;

				if (roundData.ReactionDataList == null) continue;

				yield return _round.Step.SetPlotAsync(roundData.CharacterId, roundData.ReactionDataList);
			}

			if (!_round.Step.IsCompleted())
			{
				foreach (var task in SetRemainReactions(roundDatas))
				{
					yield return task;
				}
			}
		}

		private IEnumerable<Task> SetRemainReactions(IEnumerable<RoundData> roundDatas)
		{
			foreach (var plot in _round.Step.PlotItems.Where(p => IsNotSetReaction(p, roundDatas)).ToList())
			{
				var character = plot.Character;

				// In Result mode, or once StepCount exists, missing reactions become empty lists
				// instead of new reactions.
				if (_mode == TacticsMode.Result || UserDataManager.Character.Board.StepCount != null)
				{
					yield return _round.Step.SetPlotAsync(plot.CharacterId, new List<ReactionData>());
					continue;
				}

				// New reactions are built against the current step's list of actions.
				var actionDatas = UserDataManager.ActionManager.Round.Step.ActionDataStepList;

				yield return UserDataManager.ActionManager.CreateAndAddReaction(actionDatas, character);
			}
		}
	}
}
