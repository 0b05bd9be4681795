/*
 * Fires when the target action is a skill and at least one of its effects has the status chosen in
 * Type as its dependency status. A missing action or any other action type gives false.
 */
using System;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Trigger
{
    [Obsolete]
    [Header("依存ステータス")]
	[Description("エフェクトの効果が依存するステータスによって判定します。")]
	[Browsable(false)]
	public class EffectDependencyTypeReactionTrigger : ReactionTriggerBase
	{
		[Header("ステータスタイプ")]
		[Description("どのステータスで判定するか指定します。")]
		public Statuses Type { get; set; }

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			var data = context.TargetActionData as Model.Action.ActionData;
			if (data != null && data.ActionType == Model.Action.ActionType.Skill) {

				// Where followed by FirstOrDefault is used as an any-match test, so an empty
				// effect list gives null and therefore false.
				var hitEffect = data.EffectList.Where(p => p.DependencyStatus == Type).FirstOrDefault();
				if (hitEffect != null) {
					return true;
				}
			}
			return false;
		}

		public override string ToString()
		{
			return string.Format("依存ステータスが{0}の効果を{1}場合", Type, GetConnectString("含む"));
		}
	}
}
