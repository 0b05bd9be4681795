/*
 * Extension methods over IDicesData that turn a roll into text, compare two rolls and decide
 * whether a roll can go critical. A roll holds its individual dice (HitDices) and a total
 * (HitValue). The modifier shown in text is derived as the total minus the sum of the dice.
 */
using System.Linq;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Interface
{
	public static class DiceExtend
	{
		/// <summary>
		/// 空かどうかを取得します
		/// </summary>
		public static bool IsEmpty(this IDicesData dices)
		{
			return dices.HitValue == 0 && !dices.HitDices.Any();
		}

		/// <summary>
		/// ダイスロールの結果を文字列で取得
		/// ダイス数値を除いた値も取得する
		/// </summary>
		public static string GetDiceText(this IDicesData dices)
		{
			var hitDiceText = string.Join(",", dices.HitDices);
			// The modifier is recovered rather than stored. For example, dice 3 and 5 with
			// HitValue 10 give 10 - 8 = 2, which is passed to GetSignedValueString.
			var hitValueText = MathUtility.GetSignedValueString(dices.HitValue - dices.HitDices.Sum());

			return string.Format("([{0}]{1})", hitDiceText, hitValueText);
		}

		public static string ToExpression(this IDicesData dices)
		{
			// An empty roll yields an empty string rather than an empty dice expression.
			if (dices.IsEmpty())
			{
				return "";
			}

			var hitDiceText = string.Join(",", dices.HitDices);
			var hitValueText = MathUtility.GetSignedValueString(dices.HitValue - dices.HitDices.Sum());

			return string.Format("[dice:[{0}]{1}]", hitDiceText, hitValueText);
		}

		/// <summary>
		/// ダイスの結果を取得
		/// </summary>
		public static HitResult GetDiceResult(this IDicesData dices)
		{
			return DiceUtility.GetDiceResult(dices.HitDices);
		}

		/// <summary>
		/// チェックの結果を取得
		/// </summary>
		public static bool IsWin(this IDicesData checkData, IDicesData targetCheckData)
		{
			var result = GetDiceResult(checkData);
			var targetResult = GetDiceResult(targetCheckData);

			// The order of these checks settles special results. An own fumble loses even against
			// a target fumble, and a target critical beats even an own critical.
			if (result == HitResult.Fumble)
			{
				return false;
			}

			if (targetResult == HitResult.Critical)
			{
				return false;
			}

			if (result == HitResult.Critical || targetResult == HitResult.Fumble)
			{
				return true;
			}

			// With no special result, the total must be strictly higher, so equal totals count as
			// a loss.
			if (checkData.HitValue > targetCheckData.HitValue)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// クリティカルが発生する可能性があるかどうか
		/// </summary>
		public static bool CanCritical(this IDicesData data)
		{
			if (data is IActionData)
			{
				return true;
			}

			if (data.IsCheck())
			{
				return true;
			}

			// Any other effect qualifies only when its client effect type is Resist, Dodge or
			// Check.
			var effectData = data as EffectData;

			if (effectData != null)
			{
				var type = effectData.ClientEffectType;

				if (type == EffectType.Resist || type == EffectType.Dodge || type == EffectType.Check)
				{
					return true;
				}
			}

			return false;
		}
	}
}
