/*
 * Collects reactions to each action of a round and resolves them one step at a time.
 * InitializeRoundStep resets the plots and stores the round's actions. When the base class raises
 * Completed, tactics switch to result mode and GoResult runs on the dispatcher. GoResult advances
 * the board's step count and broadcasts the result for that action with its matching reactions. It
 * calls itself again when the broadcast finishes, until the actions run out and Ended is raised.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Model.Action.Plot
{
	using Character = QuestNotesCommon.Model.Entity.Character;
	/// <summary>
	/// リアクションを集計して判定する機能を持ちます。
	/// </summary>
	public class Step : ActionPlotBundllerBase<ReactionPlotItem, ReactionData>
	{
		public event EventHandler Ended;
		protected virtual void OnEnded()
		{
			if (Ended != null)
			{
				Ended(this, new EventArgs());
			}
		}



		public List<ActionData> ActionDataStepList { get; set; }
		
		private void Step_Completed(object sender, EventArgs e)
		{
			UserDataManager.ActionManager.TacticsMode = TacticsMode.Result;
			UserDataManager.AsyncContext.DispatcherBeginInvoke(() => GoResult());
		}


		public Step()
		{
			this.ActionDataStepList = new List<ActionData>();
			this.Completed += Step_Completed;
		}


		protected override bool HasValidAI(Character character)
		{
			return !character.CharacterBase.AIItemsReaction.Any(); // ReactionAIなし
		}

		protected override ReactionPlotItem CreatePlot(Character character)
		{
			return new ReactionPlotItem(character);
		}

		protected override TacticsMode HandledTacticsMode
		{
			get { return TacticsMode.Reaction; }
		}


		public void InitializeRoundStep(IEnumerable<ActionData> actionDatas)
		{
			InitializePlots();
			this.ActionDataStepList = actionDatas.ToList();
		}

		private void GoResult()
		{
			if (UserDataManager.Character.Board == null)
			{
				return;
			}
			UserDataManager.Character.Board.IncrementStepCount();

			// The step count, read after incrementing, indexes the action to resolve; once it
			// reaches the list's length, the round's steps end.
			if (this.ActionDataStepList.Count > UserDataManager.Character.Board.StepCount.Value)
			{
				var action = this.ActionDataStepList[UserDataManager.Character.Board.StepCount.Value];

				if (action.Character == null) // 退室したので行動がnull
				{
					// Skips straight to the next step without broadcasting.
					GoResult();
					return;
				}

				// Each plot contributes at most its first reaction whose ActionId matches this
				// action.
				var reactions = this.PlotItems
					.Select(p => GetReactionData(p, action))
					.WithoutNull()
					.Where(p => p.Character != null)
					.ToList(); // ダウンしたキャラクターのものは除く

				var collection = ResultData.CreateWithPrepare(action, reactions);
				collection.Broadcast(true, false, action.CharacterId).ContinueWithIfOnDispatcher(p =>
				{
					if (UserDataManager.Character.Board.Round == -1)
					{
						return;// ラウンドが強制終了されたら一切の行動を受け付けない
					}
					this.GoResult();
				});
			}
			else
			{
				// Clearing the count before Ended leaves it unset for the next round.
				UserDataManager.Character.Board.StepCount = null;
				this.OnEnded();
			}
		}

		private ReactionData GetReactionData(ReactionPlotItem reactionPlotItem, ActionData action)
		{
			if (reactionPlotItem.ActionDatas == null)
			{
				return null;
			}
			return reactionPlotItem.ActionDatas.Where(p => p.ActionId == action.Id).FirstOrDefault();
		}
	}
}
