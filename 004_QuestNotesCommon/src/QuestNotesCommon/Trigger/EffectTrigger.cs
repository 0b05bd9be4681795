/*
 * Matches effect data against a set of filter settings and renders those settings as a Japanese
 * phrase. IsMatch for one effect applies each filter in turn and returns false at the first
 * mismatch. The collection overload passes that per-effect test to EffectUtility.RecurrenceCheck.
 * ToString builds its phrase by prepending pieces, so the settings handled last end up first in
 * the text.
 */
using System.Collections.Generic;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Model.Effect;
using System;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Trigger.Effect;

namespace QuestNotesCommon.Trigger
{
	[Header("エフェクト")]
	[Browsable(false)]
	[Description("効果の内容で判定します。")]
	public class EffectTrigger : TriggerBase, IEffectTrigger
	{
		[Description("判定するエフェクトの種類を指定します。")]
		[Header("エフェクトタイプ")]
		public EffectType EffectType
		{
			get;
			set;
		}
		[Description("判定するエフェクトが回避可能かどうか指定します。")]
		[Header("回避")]
		public CanType IsDodgeable
		{
			get;
			set;
		}
		[Description("判定するエフェクトが抵抗可能かどうか指定します。")]
		[Header("抵抗")]
		public CanType IsResistable
		{
			get;
			set;
		}
		[Description("利用するステータスを指定します。")]
		[Header("ステータス")]
		public Statuses Status
		{
			get;
			set;
		}
		[Header("条件")]
		[Description("値に対する条件指定します。")]
		public ComparisonOperator Operator
		{
			get;
			set;
		}
		[Header("値")]
		[Description("条件の値を指定します。")]
		public string Value
		{
			get;
			set;
		}
		[Optional]
		[Header("追加トリガー")]
		[Description("条件の値を指定します。")]
		public EffectTriggerBase AdditionalEffectTrigger
		{
			get;
			set;
		}

		/// <summary>
		/// Status None and CanType.Either mean no filter on status, resistance or dodge; EffectType
		/// keeps its default value.
		/// </summary>
		public EffectTrigger()
		{
			Status = Statuses.None;
			IsResistable = CanType.Either;
			IsDodgeable = CanType.Either;
		}

		public bool IsMatch(IEnumerable<EffectData> effects, EventInvoker invoker)
		{
			return EffectUtility.RecurrenceCheck(effects, effect => IsMatch(effect, invoker));
		}

		public bool IsMatch(EffectData effect, EventInvoker invoker)
		{
			// The numeric form of Value is computed up front, with 0 as the second argument. It is
			// used only by the numeric comparison below.
			var value = TextUtility.ReplaceAllSpecialTextAsInt(Value, 0, invoker);
			if (Status != Statuses.None) {
				if (effect.DependencyStatus != Status) {
					return false;
				}
			}
			// Either accepts both. Can requires the effect's flag to be true, and any other value
			// requires it to be false.
			if (IsResistable != CanType.Either) {
				if (effect.IsResistable != (IsResistable == CanType.Can)) {
					return false;
				}
			}
			if (IsDodgeable != CanType.Either) {
				if (effect.IsDodgeable != (IsDodgeable == CanType.Can)) {
					return false;
				}
			}
			// EffectType None skips the type, additional-trigger and value checks, so only status,
			// resistance and dodge filter the effect.
			if (EffectType != EffectType.None) {
				if (effect.ClientEffectType != EffectType) {
					return false;
				}
				if (AdditionalEffectTrigger != null) {
					if (!AdditionalEffectTrigger.IsTrigger(effect.GetEffect())) {
						return false;
					}
				}
				// An empty Value skips the comparison. Condition effects compare the text Value
				// against the condition type or id. Other effects compare ActualValue numerically:
				// Value '10' with ActualValue 12 calls Operator.IsMatch(12.0, 10.0).
				if (!string.IsNullOrEmpty(Value)) {
					if (effect.ClientEffectType == EffectType.GetCondition) {
						var getCondition = effect.GetEffect() as GetConditionEffect;
						if (!Operator.IsMatch(getCondition.Condition.Type, Value)) {
							return false;
						}
					} else if (effect.ClientEffectType == EffectType.ClearCondition) {
						var clearCondition = effect.GetEffect() as ClearConditionEffect;
						if (!Operator.IsMatch(clearCondition.ConditionId, Value)) {
							return false;
						}
					} else if (!Operator.IsMatch((double)effect.ActualValue, (double)value)) {
						return false;
					}
				}
			}
			return true;
		}

		public override string ToString()
		{
			string text = "";
			if (EffectType != EffectType.None) {
				// A throwaway EffectData with only the type set supplies the effect's display
				// name.
				text = new EffectData() { ClientEffectType = EffectType }.GetEffect().Name;
				if(AdditionalEffectTrigger != null) {
					text = AdditionalEffectTrigger.ToString() + text;
				}
			} else {
				text = "効果";
			}
			// Trace: Status set, Value '5' and IsResistable Can give '抵抗できる' + '5' + conjunction +
			// status label + 'による' + name.
			if (Status != Statuses.None) {
				text = LabelAttribute.GetText(Status) + "による" + text;
			}
			if (!string.IsNullOrEmpty(Value)) {
				if (EffectType == EffectType.GetCondition || EffectType == EffectType.ClearCondition) {
					string condition = LabelAttribute.GetText(Operator, "conjunction");
					text = "[" + Value + "]" + condition + text;
				} else {
					string condition = LabelAttribute.GetText(Operator, "conjunction");
					text = Value + condition + text;
				}
			}
			if (IsResistable != CanType.Either) {
				if (IsResistable == CanType.Can) {
					text = "抵抗できる" + text;
				} else {
					text = "抵抗できない" + text;
				}
			}
			if (IsDodgeable != CanType.Either) {
				if (IsDodgeable == CanType.Can) {
					text = "回避できる" + text;
				} else {
					text = "回避できない" + text;
				}
			}
			return text;
		}
	}
}
