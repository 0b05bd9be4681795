/*
 * Tracks whether the game is over and whether enemies are present, and fires board events when
 * either state changes. CheckGameState compares a fresh game-over check with the stored flag. On a
 * change to game over it runs GameOver. On recovery it clears the flag and resumes the BGM.
 * Otherwise, once the last enemy is gone, it fires the Clear event. RefreshEnemyState sets the
 * enemy flag now and checks again after character loading finishes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action
{
	/// <summary>
	/// シーンの状態を表すクラスです。
	/// </summary>
	public class SceneState
	{
		/// <summary>
		/// Guards only the synchronous part of CheckGameState; the continuations of the returned
		/// tasks run outside the lock.
		/// </summary>
		private object _stateLocker = new object();

		/// <summary>
		/// ゲームオーバーかどうかを表す値を取得、または設定します。
		/// </summary>
		public bool IsGameOver { get; set; }

		/// <summary>
		/// 敵が存在しているかどうかを表す値を取得または設定します。
		/// </summary>
		public bool HasEmeny { get; set; }

		/// <summary>
		/// クリアします。
		/// </summary>
		public void Clear()
		{
			this.IsGameOver = false;
			this.HasEmeny = false;
		}

		/// <summary>
		/// An enemy is any attending character not on the same side as the player's character.
		/// </summary>
		private bool IsAliveEnemyExist() => UserDataManager.Scene.GetAttendCharacters().Where(p => p.IsSameSideWith(UserDataManager.Character) == false).Any();

		/// <summary>
		/// ゲームオーバーかどうかをチェックします。
		/// </summary>
		/// <returns></returns>
		public bool CheckGameOver()
		{
			// With no player character, the game is never over.
			if (UserDataManager.Character == null)
				return false;

			var party = UserDataManager.Character.GetPartyCharactersOrOwn();

			// If no party member is standing, including an empty party, the game is over.
			if (party.Where(p => !p.IsKnockedOut()).Any() == false)
			{
				// The message is logged only the first time, while the stored flag is still false.
				if (this.IsGameOver == false)
					UserDataManager.MainView.LogView.AddMessage("パーティー全員が戦闘不能になりました・・・。");

				return true;
			}

			// One party member in the "coma" condition also ends the game, even if others still
			// stand.
			var coma = party.Where(p => p.Condition.Where(p2 => p2.Type == "coma").Any()).FirstOrDefault();

			if (coma != null)
			{
				if (this.IsGameOver == false)
					UserDataManager.MainView.LogView.AddMessage($"{coma.Name}が昏睡になりました・・・。");

				return true;
			}

			return false;
		}

		private Task<bool> GameOver()
		{
			// The flag is set before the events run, so repeated calls return true without running
			// them again.
			if (this.IsGameOver == false)
			{
				this.IsGameOver = true;
				var invokers = UserDataManager.BoardData.GetInvokers(Event.BoardEventIgnitionType.GameOver);
				return UserDataManager.EventManager.BreakAndInvoke(invokers).ContinueWithOnDispatcher(result =>
				{
					// If the events report false, the flag stays true and no game-over view is
					// shown.
					if (result.Result == false)
						return false;

					// The events may revive the party; in that case the flag is reset and the
					// game-over screen is skipped.
					if (CheckGameOver() == false)
					{
						this.IsGameOver = false;
						return true;
					}

					TutorialUtility.ShowTutorial(Enums.TutorialType.GameOver);
					UserDataManager.SoundManager.StopBgm();
					UserDataManager.SoundManager.Play("https://storage.example/assets/4c242878-6426-4c8c-9585-72d54c128eaf", true, "__system", 1);

					if (UserDataManager.IsInQuest())
					{
						UserDataManager.MainView.LogView.AddMessage("クエストに失敗しました。");

						foreach (var p in UserDataManager.Character.GetPartyCharactersOrOwn())
						{
							p.TalkPhrase(PhraseType.QuestFailure, true);
						}
					}
					UserDataManager.MainView.ShowGameOverView();

					return true;
				});
			}

			return TaskUtility.True;
		}

		/// <summary>
		/// ゲームの状態をチェックします。
		/// </summary>
		/// <returns></returns>
		public Task<bool> CheckGameState()
		{
			lock (_stateLocker)
			{
				bool isGameOver = CheckGameOver();

				if (IsGameOver != isGameOver)
				{
					if (isGameOver)
					{
						return GameOver();
					}
					else
					{
						IsGameOver = false;
						UserDataManager.SoundManager.PlayBgm();
						return TaskUtility.True;
					}
				}

				// HasEmeny is cleared first, so Clear fires once per transition from enemies to
				// none.
				if (this.HasEmeny && IsAliveEnemyExist() == false)
				{
					this.HasEmeny = false;
					return UserDataManager.BoardData.InvokeEvent(Event.BoardEventIgnitionType.Clear);
				}
			}

			return TaskUtility.True;
		}

		/// <summary>
		/// エネミー状態を更新します。
		/// </summary>
		public void RefreshEnemyState()
		{
			// Set now, then only raised back to true after all characters load, never lowered
			// there.
			HasEmeny = IsAliveEnemyExist();

			UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll().ContinueWithOnDispatcher(task =>
			{
				if (IsAliveEnemyExist())
				{
					HasEmeny = true;
				}

				// The returned task is ignored.
				CheckGameState();
			});
		}
	}
}
