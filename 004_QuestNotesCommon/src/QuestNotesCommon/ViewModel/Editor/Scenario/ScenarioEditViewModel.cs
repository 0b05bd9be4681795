/*
 * Supports the scenario editor: it loads the scenario to edit, sends tag and update messages
 * through the QuestNotes client, decides whether editing is allowed and gates publication behind
 * dialogs. The methods do not call one another; each reads its state from UserDataManager.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.ViewModel.Editor.Scenario
{
	public class ScenarioEditViewModel
	{
		/// <summary>
		/// クエストの報酬フラグの最大数
		/// </summary>
		public const int MaxRewardCount = 7;

		/// <summary>
		/// 編集対象のシナリオを読み込む
		/// </summary>
		/// <param name="scenarioId"></param>
		/// <returns></returns>
		public Task<Model.Entity.Scenario> Load(string scenarioId)
		{
			// With an id, the scenario is taken from the character scenario fetched with the
			// user's token. With a null or empty id, the current scenario of the player's
			// character is loaded instead, so Character must already be set.
			if (!string.IsNullOrEmpty(scenarioId))
			{
				return UserDataManager.QuestNotesClient.GetCharacterScenarioTaskAsync(UserDataManager.UserToken, scenarioId, false)
					.ContinueWithHandled(p => p.Result.Scenario);
			}
			else
			{
				return UserDataManager.QuestNotesClient.GetScenarioTaskAsync(UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId);
			}
		}

		/// <summary>
		/// タグボタンの押下によるメッセージの送信
		/// </summary>
		/// <param name="scenario"></param>
		/// <param name="selectedCategory"></param>
		public void SendTagMessage(Model.Entity.Scenario scenario, CategoryTag selectedCategory)
		{
			// メッセージ送信
			var message = new TagMessage();
			message.Target = scenario.Id;
			// The tag text is the label that LabelAttribute attaches to the selected category, and
			// the message always asks for the tag to be added.
			message.Text = LabelAttribute.GetText(selectedCategory);
			message.TagMessageType = TagMessageType.Add;
			UserDataManager.QuestNotesClient.SendMessage(message, true);
		}

		/// <summary>
		/// シナリオの編集が可能かを返す
		/// トロフィーモードまたは、パーティ内(Room != null)は編集不可
		/// </summary>
		public bool IsEditable
		{
			get
			{
				return
					!UserDataManager.EditorManager.IsReadOnlyScneario &&
					UserDataManager.Character.CharacterBase.PlayerCharacter.Room == null;
			}
		}

		/// <summary>
		/// シナリオの公開時のチェック処理
		/// </summary>
		/// <returns></returns>
		public Task<bool?> ConfirmToPublish(Model.Entity.Scenario scenario)
		{
			// シナリオが変更されていた場合、先に保存を促す
			if (UserDataManager.IsScenarioChanged())
			{
				// An unsaved scenario is refused first, and false is returned at once without
				// waiting for the notice to be closed.
				var text = "クエストを公開する前にシナリオを保存してください。";
				DependencyUtility.Current.ShowModalNotifyTaskAsync(text, NotifyWindowButton.OK, NotifyWindowType.Caution);
				return TaskUtility.AsTask<bool?>(false);
			}

			// ユーザのシナリオ公開制限のチェック
			if (UserDataManager.User.LastScenarioPublished != null)
			{
				// The once-a-day limit applies only to a scenario never published yet, and only
				// for a user who has published before. Republishing an already published scenario
				// skips it.
				if (scenario.PublishDate == null)	// 編集シナリオが未公開だった場合
				{
					// 公開制限(新規公開)
					if (DateTimeUtility.GetNextTargetHour(UserDataManager.User.LastScenarioPublished.Value, 5) > DateTime.Now)
					{
						var text = "新規シナリオの公開は一日一回までとなっています。\r\n(AM05:00に公開権が更新されます。）";
						DependencyUtility.Current.ShowModalNotifyTaskAsync(text, NotifyWindowButton.OK, NotifyWindowType.Error);
						return TaskUtility.AsTask<bool?>(false);
					}
				}
			}

			// 公開の確認
			var text2 = "クエストを公開しますか？";
			// Otherwise the result is the user's answer to the OK/Cancel dialog.
			return DependencyUtility.Current.ShowModalNotifyTaskAsync(text2, NotifyWindowButton.OKCancel, NotifyWindowType.Info);
		}

		/// <summary>
		/// シナリオアップデートメッセージの送信
		/// </summary>
		/// <param name="newScenario"></param>
		public void SendUpdateScenarioMessage(Model.Entity.Scenario newScenario)
		{
			// 保存
			var message = new ScenarioMessage();
			message.Scenario = newScenario;
			// The message carries both the whole scenario and its id, and is sent with the second
			// argument false, unlike SendTagMessage.
			message.Id = newScenario.Id;
			message.Type = ScenarioMessageType.Update;
			UserDataManager.QuestNotesClient.SendMessage(message, false);
		}
	}

}
