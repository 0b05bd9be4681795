/*
 * Drives NPC behaviour on the board: actions and reactions are built for every attending
 * character, and an idle loop lets characters act by themselves. Each pass runs on a background
 * task, then waits two seconds and reschedules itself until the token is cancelled, a scene is
 * active or board events stop being notified. Board moves and activations are posted to the
 * dispatcher.
 */
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.AI.Creator;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility.DefaultFactory;

namespace QuestNotesCommon.Model.AI
{
	using Character = QuestNotesCommon.Model.Entity.Character;
	public class AIWorker : IAIWorker
	{
		/// <summary>
		/// A new source is created by each StartNpcDefault and checked before every reschedule;
		/// StopDefault cancels it.
		/// </summary>
		CancellationTokenSource _token;

		//npc移動処理
		private void MoveCharacter(string characterId, Location location)
		{
			// Characters that have no board object on the scene are skipped without error.
			UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
			{
				var boardObject = UserDataManager.Scene.GetBoardObject(characterId);
				if (boardObject != null)
				{
					MoveContext ctx = new MoveContext() { Count = 1, Notification = MoveNotificationType.Both, Location = location };
					boardObject.Move(ctx);
				}
			});
		}

		//行動（ターン開始）作成
		public void SendNpcAction()
		{
			UserDataManager.AsyncContext.InvokeHandled(() =>
			{
				var characters = UserDataManager.Scene.GetAttendCharacters(false, false);
				foreach (var character in characters)
				{
					UserDataManager.ActionManager.CreateAndAddAction(character);
				}
			});
		}


		//リアクション作成
		public void SendNpcReaction(List<ActionData> actionDatas)
		{
			UserDataManager.AsyncContext.InvokeHandled(() =>
			{
				// Reactions are built only after every Load task finishes, and entries whose
				// Character is still null after loading are left out for every character.
				var clones = actionDatas.CloneList();
				var loaders = clones.Select(p => p.Load());
				UserDataManager.AsyncContext.WhenAll(loaders).ContinueWithOnDispatcher(p =>
				{
					var characters = UserDataManager.Scene.GetAttendCharacters(false, false);
					foreach (var character in characters)
					{
						UserDataManager.ActionManager.CreateAndAddReaction(clones.Where(p2 => p2.Character != null), character);
					}

				});
			});
		}

		//勝手に行動
		public void StartNpcDefault()
		{
			// The loop starts only if board events are notified, board data exists and default AI
			// is enabled.
			if (!UserDataManager.IsBoardEventNotifier) return;
			if (UserDataManager.BoardData == null) return;
			if (UserDataManager.BoardData.IsDisableDefaultAI) return;
			_token = new CancellationTokenSource();
			this.SendNpcDefalt();
		}

		private void SendNpcDefalt()
		{
			// A pass is skipped while a board event is pending; at most one character acts per
			// pass, because the first that returns true cancels the token and ends the loop.
			var part = TaskUtility.Run(() =>
			{
				// Exceptions are swallowed so the delay and reschedule below still run.
				try
				{
					if (!UserDataManager.EventManager.HasBoardEvent)
					{
						var characters = UserDataManager.Scene.GetAttendCharacters(false, false);
						foreach (var character in characters)
						{
							if (this.InvokeDefaultAction(character))
							{
								this.StopDefault();
								break;
							}
						}
					}
				}
				catch (System.Exception)
				{
					//何かのタイミングでここにｴﾗｰが飛ぶことがあるので、どうしても読み込めないときは予防する方向で。
				}
			});
			// The next pass begins 2000 ms after this one finishes, so passes never overlap.
			part.ContinueWithHandled(task2 =>
			{
				var task = UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(2000));
				task.ContinueWithHandled(task3 =>
				{
					if (!this._token.IsCancellationRequested && !UserDataManager.IsActiveScene && UserDataManager.IsBoardEventNotifier)
					{
						this.SendNpcDefalt();
					}
				});
			});
		}

		/// <summary>
		/// Returns false when the creator reports that no actions are needed; otherwise the first
		/// created action decides the result.
		/// </summary>
		public bool InvokeDefaultAction(Character character)
		{
			DefaultActionCreator creator = new DefaultActionCreator(character);
			if (!creator.IsRequiredCreateActions()) return false;

			var hisActionDatas = creator.Create();

			return this.InvokeDefaultAction(character, hisActionDatas);
		}

		public void StopDefault()
		{
			if (this._token != null)
			{
				this._token.Cancel();
			}
		}
		private void Activate(Character character, ActionData actionData)
		{
			UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
			{
				UserDataManager.ActionManager.Activate(character, actionData);
			});
		}

		/// <summary>
		/// Only the first action is used. Move: the character moves and false is returned. None, or
		/// a non-Action type aimed at another character: it is activated only if activation is
		/// allowed and a player is alive, and only None, Attack, Item and Skill return true. An
		/// Action type, or another non-None type aimed at its own character, gets its type's
		/// default effect and is invoked at once.
		/// </summary>
		private bool InvokeDefaultAction(Character character, IEnumerable<ActionData> hisActionDatas)
		{
			ActionData myActionData = hisActionDatas.FirstOrDefault();
			if (myActionData != null)
			{
				if (myActionData.ActionType == ActionType.Move && !character.HasCondition(ConditionType.Move))
				{
					myActionData.SetTargetEach(null);
					this.MoveCharacter(myActionData.CharacterId, myActionData.Location);
				}
				else if ((myActionData.ActionType != ActionType.Action && myActionData.TargetCharacterId != myActionData.CharacterId) || myActionData.ActionType == ActionType.None)
				{
					if (UserDataManager.BoardData.IsAllowActivate)
					{
						if (UserDataManager.Scene.HasAlivePlayer())
						{
							if (myActionData.ActionType == ActionType.None)
							{
								this.Activate(character, null);
								return true;
							}
							else if (myActionData.ActionType == ActionType.Attack || myActionData.ActionType == ActionType.Item || myActionData.ActionType == ActionType.Skill)
							{
								this.Activate(character, myActionData);
								return true;
							}
						}
					}
				}
				else
				{
					myActionData.EffectableData = DefaultActionFactory.GetDefaultAction(myActionData.ActionType);
					myActionData.Invoke(true);
				}
			}
			return false;
		}
	}
}
