/*
 * Records one character's dice check as a data contract: the dice rolled, the total achieved value
 * and the kind of hit. Create rolls three six-sided dice and judges the hit kind from them alone.
 * It then adds the character's status bonus and extra status dice, and sums everything into
 * HitValue. IsSuccess compares that total with a target.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Command.Check
{
	[DataContract]
	public class CheckResult : IDicesData
	{
		public const string SuccessText = "成功!";

		public const string FailedText = "失敗・・";

		[DataMember]
		public string CharacterId { get; set; }

		[DataMember]
		public HitResult HitResult { get; set; }

		[DataMember]
		public int HitValue { get; set; }

		public bool IsCheck()
		{
			return true;
		}

		[DataMember]
		public List<int> HitDices { get; set; }

		public CheckResult()
		{
			this.HitDices = new List<int>();
		}

		public bool IsSuccess(int value)
		{
			// A fumble always fails and a critical always succeeds whatever the total. For
			// example, with target 12 and HitValue 11, a plain hit fails but a critical succeeds.
			return this.HitResult != HitResult.Fumble && (this.HitResult == HitResult.Critical || this.HitValue >= value);
		}

		public static CheckResult Create(string characterId, Statuses status)
		{
			CheckResult checkResult = new CheckResult();
			checkResult.CharacterId = characterId;
			checkResult.HitDices = DiceUtility.Rolls(6, 3);
			// The hit kind is judged on the three base dice only, before any status dice are
			// appended.
			checkResult.HitResult = checkResult.GetDiceResult();
			if (status != Statuses.None)
			{
				Character character = DataContainerManager.CharacterContainer.Get(characterId);
				// The bonus goes in first, and the dice sum is added on top below; bonus 2 with
				// dice 3, 4, 5 gives 14.
				checkResult.HitValue += character.GetStatusBonusValue(status);
				checkResult.HitDices.AddRange(DiceUtility.Rolls(6, character.GetStatusDice(status)));
			}
			checkResult.HitValue += checkResult.HitDices.Sum();
			// Any roll not judged special becomes a plain hit.
			if (checkResult.HitResult == HitResult.None)
			{
				checkResult.HitResult = HitResult.Hit;
			}
			return checkResult;
		}
	}
}
