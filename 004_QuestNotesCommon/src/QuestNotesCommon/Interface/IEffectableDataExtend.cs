/*
 * Extension methods that prepare an item or skill (IEffectableData) for use. They give its AP
 * delay, build the action or reaction record to submit for a character, and check the current game
 * state before use, logging why it is refused. They also test whether its effects are directional.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Interface
{
	public static class IEffectableDataExtend
	{
		/// <summary>
		/// 必要な時間を取得します
		/// </summary>
		public static int GetDelay(this IEffectableData effectableData)
		{
			// A zero or negative OriginalAP falls back to 1, so the delay is never below 1.
			if (effectableData.OriginalAP > 0)
			{
				return effectableData.OriginalAP;
			}

			return 1;
		}

		/// <summary>
		/// 発動すべきデータを取得します
		/// </summary>
		public static ActionDataBase CreateActionData(this IEffectableData effectableData, string characterId, bool isSkill = false, bool isReaction = false)
		{
			// isReaction picks the record type, and isSkill picks Skill or Item within it. Both
			// records carry the object and its Id.
			if (isReaction)
			{
				return new ReactionData
				{
					CharacterId = characterId,
					EffectableData = effectableData,
					EffectableDataId = effectableData.Id,
					ReactionType = isSkill ? ReactionType.Skill : ReactionType.Item,
				};
			}

			var data = new ActionData();

			data.CharacterId = characterId;
			data.ActionType = isSkill ? ActionType.Skill : ActionType.Item;
			data.EffectableDataId = effectableData.Id;
			data.EffectableData = effectableData;

			return data;
		}

		/// <summary>
		/// 発動可能かどうかを取得します。
		/// 発動出来ない場合はメッセージを出力します。
		/// </summary>
		public static bool CanInvokeEffect(this IEffectableData effectableData)
		{
			// The checks run in order and stop at the first failure, so each call logs at most one
			// message.
			if (UserDataManager.EventManager.HasMainEvent)
			{
				UserDataManager.MainView.LogView.AddMessage("イベント中は実行できません。", null);
				return false;
			}

			if (!UserDataManager.OperateContext.GetCharacter().IsAttendScene())
			{
				UserDataManager.MainView.LogView.AddMessage("現在は実行できません。", null);
				return false;
			}

			// Use is refused only when all three hold: the board forbids activation, no quest is
			// running, and the board is not isolated by party.
			if (!UserDataManager.BoardData.IsAllowActivate && !UserDataManager.IsInQuest() && !UserDataManager.BoardData.IsIsolatedByParty)
			{
				UserDataManager.MainView.LogView.AddMessage("クエスト外のアクティブ禁止パブリックボードでは利用できません。", null);
				return false;
			}

			return true;
		}

		/// <summary>
		/// その行動ですべての方向を指定すべきかどうかを取得します
		/// </summary>
		public static bool IsAllDirectionTargetEffect(this IEffectableData effectableData)
		{
			return !effectableData.EffectList.RecurrenceCheck(p => !p.IsDirectionTarget);
		}
	}
}
