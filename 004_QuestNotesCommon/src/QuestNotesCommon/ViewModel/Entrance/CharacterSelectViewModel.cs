/*
 * Drives the character-selection screen's actions: logging a character in, sending one back to its
 * home point and then logging it in, deleting one, and fetching the user's characters. Each public
 * operation creates a TaskCompletionSource, chains dialogs and server calls through continuations,
 * and completes that source from its last step, so the caller waits on one task. State is shared
 * through the static UserDataManager: the current Character, the QuestNotesClient that each
 * relogin replaces, the login time and the talk history. Both login paths clear the current
 * character, relogin, and end in LoadCharacter, which sets the current character again as its
 * final step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel.Entrance
{
	public class CharacterSelectViewModel : StructuralObjectBase
	{
		#region メソッド

		/// <summary>
		///キャラクターをホームポイントに戻す
		/// </summary>
		/// <param name="character"></param>
		public Task<bool> ReturnCharacterAsync(Character character)
		{
			// Completes false on Cancel; on OK the outcome is handed to ReturnHomeAndLogin through
			// PassThrough.
			var taskSource = new TaskCompletionSource<bool>();
			var message = string.Format("キャラクター[{0}]をホームポイントに戻しますか？", character.Name);
			DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Info)
				.ContinueWithOnDispatcher(taskResult =>
				{
					// Comparing with true sends a null dialog result down the cancel branch as
					// well.
					if (taskResult.Result == true)
					{
						ReturnHomeAndLogin(character).PassThrough(taskSource);
					}
					else
					{
						taskSource.SetResult(false);
					}
				});
			return taskSource.Task;
		}
		/// <summary>
		/// 帰還してロードして完了する
		/// </summary>
		/// <param name="character"></param>
		public Task ReturnHomeAndLogin(Character character)
		{
			var taskSource = new TaskCompletionSource<bool>();
			// The current character stays null from here until LoadCharacter finishes.
			UserDataManager.Character = null;
			var loadingId = DependencyUtility.Current.ShowLoading("Return Homepoint...");

			// The relogin yields a new client that replaces the stored one. The home-point
			// navigation is sent through that new client, and only its reply closes the loader and
			// starts loading the character.
			UserDataManager.QuestNotesClient.CreateAndRelogin(character.Id).ContinueWithHandled(taskClient =>
			{
				UserDataManager.QuestNotesClient = taskClient.Result;
				var message = new NavigateSpecialMessage();
				message.Type = NavigateSpecialType.HomePoint;
				UserDataManager.QuestNotesClient.SendReplyMessage(message, () =>
				{
					DependencyUtility.Current.CloseLoading(loadingId);
					UserDataManager.DateLogin = DateTime.Now;
					UserDataManager.TalkHistory.Clear();
					// Login time and talk history are reset just before loading, as in
					// LoginCharacterAsync.
					LoadCharacter(character.Id).PassThrough(taskSource);
				}, false);			//帰還タスクは非表示
			});
			return taskSource.Task;
		}

		/// <summary>
		/// パスワード確認
		/// </summary>
		/// <returns></returns>
		private Task<bool> VerifyPassword()
		{
			// Simple users get no password prompt and pass straight through as true.
			if (UserDataManager.User.IsSimple)
			{
				return TaskUtility.True;
			}

			var taskSouce = new TaskCompletionSource<bool>();

			DependencyUtility.Current.ShowPasswordInputViewTaskAsync().ContinueWithOnDispatcher(taskPasswordResult =>
			{

				// A null result from the input view counts as no entry and gives false without an
				// error dialog.
				if (taskPasswordResult.Result == null)
				{
					taskSouce.SetResult(false);
					return;
				}
				// Compared against the password kept in UserDataManager. The error dialog is not
				// awaited, so the task completes false while the dialog is still showing.
				if (taskPasswordResult.Result != UserDataManager.Password)
				{
					DependencyUtility.Current.ShowModalNotifyTaskAsync("パスワードが正しくありません。", NotifyWindowButton.OK, NotifyWindowType.Error);
					taskSouce.SetResult(false);
					return;
				}
				taskSouce.SetResult(true);
			});
			return taskSouce.Task;
		}
		/// <summary>
		/// 削除できるかどうかのバリデーションを行う
		/// </summary>
		/// <param name="character"></param>
		/// <returns></returns>
		private bool ValidateDelete(Character character)
		{
			// First rule: the character that is currently logged in cannot be deleted. When no
			// character is current, this check is skipped.
			if (UserDataManager.Character != null && character.Id == UserDataManager.Character.Id)
			{
				var message = "ログイン中のキャラクターは削除できません。";
				DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Error);
				return false;
			}
			if (UserDataManager.User.LastCharacterDeleted.HasValue)
			{
				// Second rule: one deletion per period. The block lasts until
				// GetNextTargetHour(last deletion, 5), which the message presents as 05:00. For
				// example, if it returns the 05:00 after a deletion at 22:00, a second deletion is
				// refused until that time.
				if (DateTimeUtility.GetNextTargetHour(UserDataManager.User.LastCharacterDeleted.Value,5) > DateTime.Now)
				{
					var message1 = "キャラクターの削除は一日一回までとなっています。\r\n(AM05:00に削除権が更新されます。）";
					DependencyUtility.Current.ShowModalNotifyTaskAsync(message1, NotifyWindowButton.OK, NotifyWindowType.Error);
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// キャラクター削除処理
		/// </summary>
		/// <param name="character"></param>
		/// <returns></returns>
		public Task<bool> DeleteCharacter(Character character)
		{
			// The client is captured now, so the delete goes through this instance even if the
			// stored client changes while dialogs are open.
			var client = UserDataManager.QuestNotesClient;
			var taskSouce = new TaskCompletionSource<bool>();
			// Validation runs synchronously and shows its own error. Only after it passes are the
			// password and then the confirmation dialog asked for.
			if (!ValidateDelete(character))
			{
				taskSouce.SetResult(false);
			}
			else
			{
				VerifyPassword().ContinueWithOnDispatcher(p =>
				{
					if (!p.Result)
					{
						taskSouce.SetResult(false);
						return;
					}
					var message = string.Format("キャラクター[{0}]を完全に削除してしまってよろしいですか？\r\n(キャラクターの削除は一日一回までになります)", character.Name);
					DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Caution)
						.ContinueWithOnDispatcher(taskResult =>
						{
							if (taskResult.Result == true)
							{
								var loadingId = DependencyUtility.Current.ShowLoading("Deleting...");
								var deleteMessage = new DeleteCharacterMessage() { CharacterId = character.Id };
								client.SendReplyMessage(deleteMessage, () =>
								{
									// Recording the time locally makes the next ValidateDelete
									// call enforce the daily limit without reloading the user.
									UserDataManager.User.LastCharacterDeleted = DateTime.Now;
									DependencyUtility.Current.CloseLoading(loadingId);
									taskSouce.SetResult(true);
								}, false);
							}
							else
							{
								taskSouce.SetResult(false);
							}
						});
				});
			}
			return taskSouce.Task;
		}

		/// <summary>
		/// クラウド内保持キャラクター取得
		/// </summary>
		/// <param name="client"></param>
		/// <returns></returns>
		public Task<IEnumerable<Character>> GetOwnCharacters(IServiceClient client)
		{
			// The collection is replaced before fetching, so it only ever holds characters from
			// this call.
			UserDataManager.User.Characters = new ObservableCollection<Character>();
			var tasks = new List<Task<Character>>();
			// One fetch starts at once for each available id, and each asks only for Board and
			// Status data.
			foreach (var id in UserDataManager.User.GetActualAvailableCharacterIds())
			{


				var task =
					client.GetCharacterWithFlagTaskAsync(id, GetCharacterDataFlag.Board | GetCharacterDataFlag.Status)
						.ContinueWithHandled(taskLoadResult =>
						{
							if (taskLoadResult.Result != null)
							{
								// Continuations may run concurrently, so additions are made under
								// a lock on the User object. Characters ends up in completion
								// order, not in id order.
								lock (UserDataManager.User)
								{
									UserDataManager.User.Characters.Add(taskLoadResult.Result);
								}
							}
							return taskLoadResult.Result;
						});
				tasks.Add(task);
			}
			// After all fetches finish, the result is rebuilt in the order of the available ids.
			// Each id is looked up among the non-null results with Find, giving one entry per id.
			return UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled(taskResult =>
			{
				var result = tasks.Select(p=>p.Result).ToList();
				var ret=new List<Character>();
				foreach (var id in UserDataManager.User.GetActualAvailableCharacterIds())
					ret.Add(result.WithoutNull().Find(id));
				return (IEnumerable<Character>)ret;
			});
		}
		/// <summary>
		/// キャラクタ読み込みメイン
		/// </summary>
		/// <param name="characterId"></param>
		/// <returns></returns>
		private Task<Character> LoadCharacter(string characterId)
		{
			// AsyncContext is reset at the start of every character load, before the WhenAll used
			// below.
			UserDataManager.AsyncContext.Reset();
			var taskSource = new TaskCompletionSource<Character>();
			var loadingId = DependencyUtility.Current.ShowLoading("Loading Character...");
			// Callback for the character fetch. The other party members are stored in the
			// character container first, and the character becomes current only after all of those
			// stores finish.
			Action<Character> action = character =>
				{
					var tasks = new List<Task>();
					foreach (
						var c in character.GetPartyCharactersOrOwn().Where(p => p.Id != character.Id))
					{
						tasks.Add(DataContainerManager.CharacterContainer.Set(c));
					}
					UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithOnDispatcher(p =>
					{
						// LastLogin is cleared and IsLogin is set to mark the character as logged
						// in. Party order and friend messages are refreshed before the loader
						// closes.
						UserDataManager.Character = character;
						character.CharacterBase.PlayerCharacter.LastLogin = null;
						character.IsLogin = true;
						if (character.Party != null)
						{
							character.Party.ReplaceOrder();
						}
						foreach (var friend in character.CharacterBase.PlayerCharacter.CharacterFriend)
						{
							friend.PlayerCharacterTarget.RefreshMessage();
						}
						DependencyUtility.Current.CloseLoading(loadingId);
						taskSource.SetResult(character);
					});
				};
			// Fetched with the full login flag set, unlike the lighter Board and Status fetch in
			// GetOwnCharacters.
			UserDataManager.QuestNotesClient.GetCharacterWithFlagAsync(characterId, GetLoginCharacterQueryFlag(), action);
			return taskSource.Task;
		}

		/// <summary>
		/// NPCがホームポイントに戻った時に確認するためのメッセージを表示
		/// </summary>
		/// <returns></returns>
		public Task<bool?> ConfirmReturnHome()
		{
			var message = "このキャラクターは現在NPCとして呼び出されています。パーティーを離脱して、ホームポイントに戻しますか？";
			// The dialog's nullable result is returned as it is, so callers decide how to treat
			// null.
			return DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Info);
		}

		public Task LoginCharacterAsync(string characterId)
		{
			// Unlike ReturnHomeAndLogin, this path clears the scenario container and every data
			// container before reconnecting.
			DataContainerManager.CharacterScenarioContainer.Clear();
			UserDataManager.Character = null;
			var taskSource = new TaskCompletionSource<bool>();
			var loadingId = DependencyUtility.Current.ShowLoading("Connecting...");
			DataContainerManager.Clear();
			UserDataManager.QuestNotesClient.CreateAndRelogin(characterId).ContinueWithOnDispatcher(task =>
			{
				DependencyUtility.Current.CloseLoading(loadingId);
				UserDataManager.QuestNotesClient = task.Result;
				UserDataManager.DateLogin = DateTime.Now;
				UserDataManager.TalkHistory.Clear();
				LoadCharacter(characterId).PassThrough(taskSource);
			});
			return taskSource.Task;
		}

		/// <summary>
		/// Flags for a full login load: skills, items, class, deep party data, board, friends and
		/// condition.
		/// </summary>
		private static GetCharacterDataFlag GetLoginCharacterQueryFlag()
		{
			return
				GetCharacterDataFlag.Skill |
				GetCharacterDataFlag.Item |
				GetCharacterDataFlag.Class |
				GetCharacterDataFlag.PartyDeep |
				GetCharacterDataFlag.Board |
				GetCharacterDataFlag.Friend |
				GetCharacterDataFlag.Condition;
		}

		/// <summary>
		/// 利用可能キャラクター再選択期限
		/// </summary>
		/// <returns></returns>
		public DateTime? GetChangeAvailableSlotLimit()
		{
			// Gives the slot reselection deadline, seven days after the last available-id update,
			// but only when reselection is required. With an update on day D, nextLimit is D+7,
			// and it is returned while now is before D+14; otherwise the result is null.
			var ret = UserDataManager.User.AvailableCharacterIdsUpdate;
			if (ret.HasValue && UserDataManager.User.IsRequiredSelectAvailableCharacter())
			{
				var nextLimit = UserDataManager.User.AvailableCharacterIdsUpdate.Value.AddDays(7);
				if (nextLimit > DateTime.Now.AddDays(-7))
					return nextLimit;
			}
			return null;
		}
		#endregion
	}
}
