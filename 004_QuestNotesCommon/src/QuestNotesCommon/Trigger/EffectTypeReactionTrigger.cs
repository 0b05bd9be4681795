/*
 * Matches an action's effects against several settings: effect type, status, the dodge and resist
 * flags, a compared value, and an optional nested trigger. Each check and each description copies
 * these properties into a new EffectTrigger, and that object does the real matching and text
 * building. The properties on this class therefore act only as stored settings.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Trigger.Effect;

namespace QuestNotesCommon.Trigger
{
    [Header("エフェクト")]
	[Description("アクションのエフェクトの種類、回避可能かどうか、抵抗可能かどうかで判定します。")]
	public class EffectTypeReactionTrigger : ReactionTriggerBase, IEffectTrigger
	{
		[Header("エフェクトタイプ")]
		[Description("判定するエフェクトの種類を指定します。")]
		public EffectType EffectType { get; set; }

        [Description("判定するエフェクトが抵抗可能かどうか指定します。")]
        [Header("ステータス")]
        public Statuses Status { get; set; }

		[Header("回避")]
		[Description("判定するエフェクトが回避可能かどうか指定します。")]
		public CanType IsDodgeable { get; set; }

		[Description("判定するエフェクトが抵抗可能かどうか指定します。")]
		[Header("抵抗")]
		public CanType IsResistable { get; set; }

		[Description("値に対する条件指定します。")]
		[Header("条件")]
		public ComparisonOperator Operator { get; set; }

		[Description("条件の値を指定します。")]
		[Header("値")]
		public string Value { get; set; }

        [Header("その他")]
        [Description("条件の値を指定します。")]
        [Optional]
        public EffectTriggerBase AdditionalEffectTrigger { get; set; }

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			// With no target action there are no effects to test, so the trigger cannot fire.
			if (context.TargetActionData == null) {
				return false;
			}
			return CreateEffectTrigger().IsMatch(context.TargetActionData.EffectList, context.Invoker);
		}

		/// <summary>
		/// A new object is built on every call, so property changes made between checks are picked
		/// up by the next check.
		/// </summary>
		public EffectTrigger CreateEffectTrigger()
		{
			return new EffectTrigger {
                Status = Status,
				IsResistable = IsResistable,
				IsDodgeable = IsDodgeable,
				EffectType = EffectType,
				Value = Value,
				Operator = Operator,
                AdditionalEffectTrigger = AdditionalEffectTrigger
			};
		}

		/// <summary>
		/// Tests a single effect through the same criteria, rather than the action's whole effect
		/// list.
		/// </summary>
		public bool IsMatch(EffectData effect, EventInvoker invoker)
		{
			return CreateEffectTrigger().IsMatch(effect, invoker);
		}

		public override string ToString()
		{
			var text = CreateEffectTrigger().ToString();
			return string.Format("{0}を{1}場合", text, GetConnectString("含む"));
		}
	}
}
