/*
 * Filters logs by the speaker's relation to the current user's character. Party checks party
 * membership through UserDataManager.Character, and Friend searches that character's friend list.
 * A log without a speaker fails before any inversion the base class applies.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using System.Linq;

namespace QuestNotesCommon.Model.Log.LogFilter
{
	[Description("発言者タイプでフィルターします。")]
	[Header("発言者タイプ")]
	public class CharacterTypeLogFilter : LogFilterBase
	{
		[Description("発言者のタイプで指定します。")]
		[Header("発言者タイプ")]
		public CharacterLogFilterType CharacterLogFilterType { get; set; }

		public CharacterTypeLogFilter()
		{
			// New filters start by selecting party members.
			this.CharacterLogFilterType = CharacterLogFilterType.Party;
		}

		protected override bool IsFilteredActual(ILogFilterContext context)
		{
			if (context.Character == null)
			{
				//発言者がいない場合、通過しない
				return false;
			}

			if (this.CharacterLogFilterType == CharacterLogFilterType.Party)
			{
				return context.Character.IsSamePartyWith(UserDataManager.Character.Id);
			}

			// Any value other than Party or Friend yields false; Friend compares each friend
			// entry's target Id with the speaker's Id.
			return this.CharacterLogFilterType == CharacterLogFilterType.Friend &&
				UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend
					.Any(p => p.PlayerCharacterTarget.Id == context.Character.Id);
		}

		public override string ToString()
		{
			return LabelAttribute.GetText(this.CharacterLogFilterType) + "からのメッセージ" + GetConnectString();
		}
	}
}
