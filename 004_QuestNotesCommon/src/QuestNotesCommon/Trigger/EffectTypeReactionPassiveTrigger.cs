/*
 * Keeps the parent effect trigger's matching unchanged, limits editing to passive timing, and
 * rewrites the parent's description so that it speaks of receiving an effect rather than
 * containing one. The negated form and the plain form are rewritten separately.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Trigger
{
	[Header("エフェクト")]
	[Description("アクションのエフェクトの種類、回避可能かどうか、抵抗可能かどうかで判定します。")]
	public class EffectTypeReactionPassiveTrigger : EffectTypeReactionTrigger, IAlias
	{
		public override EditableTimingType EditableTimingType
		{
			get { return EditableTimingType.Passive; }
		}
		public override string ToString()
		{
			var ret = base.ToString();
			if (IsCounterTrigger) {
				return ret.Replace("含まない場合", "ではない効果を受けた場合");
			} else {
				return ret.Replace("含む場合", "受けた場合");
			}
		}

	}
}
