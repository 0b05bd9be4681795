/*
 * Fires when the chosen character's sex matches Type, and gives false when there is no character.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
	[Header("性別")]
	[Description("キャラクターの性別で判定します。")]
	public class SexTrigger : CharacterTriggerBase
	{
		[Header("性別")]
		[Description("男性か女性かを指定します。")]
		public SexType Type { get; set; }

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			var character = this.GetCharacterOrDefault(context.Invoker, context.Actor);
			if (character != null) {
				var sex = character.CharacterBase.Sex;

				// Sex is compared as a nullable bool against Type == SexType.Man, so true stands
				// for Man. A null sex differs from both values and is rejected here.
				if (sex != (Type == SexType.Man)) {
					return false;
				}

				return sex.HasValue;
			} else {
				return false;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}{1}{2}場合", GetStringPrefix("が"), LabelAttribute.GetText(Type), this.GetConnectString());
		}
	}
}
