/*
 * Compares the actor with the root character and fires when their relation matches Type. The
 * relations are: the same character, a different character, the same party, the same side, the
 * opposite side, or the leader. Its editable timing adds the OnlyNest flag.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Trigger
{
	[Header("敵・味方")]
	[Description("敵、パーティー、味方、などで判定します。")]
	public class SideTrigger : CharacterTriggerBase
	{
		[Header("タイプ")]
		[Description("敵、パーティー、味方、どのサイドで判定するか指定します。")]
		public SideType Type { get; set; }

		public override EditableTimingType EditableTimingType {
			get { return EditableTimingType.All | EditableTimingType.OnlyNest;}
		}

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			// Both characters are needed; without either one the trigger never fires.
			if (context.Actor != null && context.RootCharacter != null) {
			if (Type == SideType.Self) {
				if (context.Actor.Id == context.RootCharacter.Id) {
					return true;
						}
				} else if (Type == SideType.Other) {
				if (context.Actor.Id != context.RootCharacter.Id) {
					return true;
						}
				} else if (Type == SideType.Party) {
				if (context.Actor.IsSamePartyWith(context.RootCharacter.Id)) {
					return true;
						}
				} else if (Type == SideType.Side) {
				if (context.Actor.IsSameSideWith(context.RootCharacter)) {
					return true;
						}
				} else if (Type == SideType.Enemy) {
				if (!context.Actor.IsSameSideWith(context.RootCharacter)) {
					return true;
						}
				} else if (Type == SideType.Leader) {
						// A boss actor counts as leader for any root whose actual side is not
						// enemy. Otherwise the actor must be the owner of the root character's
						// party.
						if (context.Actor.IsBoss && context.RootCharacter.GetActualSide() != Model.AI.AISideType.Enemy) {
							return true;
						}
						if (context.RootCharacter.Party != null && context.RootCharacter.Party.OwnerId == context.Actor.Id) {
							return true;
						}
						return false;
				}
				// A Type not handled above falls through to false.
				return false;
			} else {
				return false;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}{1}{2}場合", GetStringPrefix("が"), LabelAttribute.GetText(Type), GetConnectString());
		}
	}
}
