/*
 * Checks a condition on one character item when an event runs, and builds the Japanese text that
 * describes that condition. IsTriggeredActual loads the item whose id is resolved for the invoker,
 * and fails when no item is found. If an EffectTrigger is set, the item's total effect list
 * decides the result; otherwise the base comparison decides it. FixReferenceValue fixes the
 * reference, value and effect text for one invoker.
 */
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
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Trigger.Effect;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Trigger
{
	[Header("アイテム")]
	[Description("アイテムの情報で判定します。")]
	public class ItemTrigger : VariableReferenceTriggerBase<CharacterItemVariableSetter>
		, IEffectableTrigger
	{
		public EffectTrigger EffectTrigger
		{
			get;
			set;
		}

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			// .Result blocks until the async load finishes, because this check is synchronous.
			var item = DataContainerManager.CharacterItemContainer.GetOrLoadAsync(Reference.CharacterItemId.GetActualValue(context.Invoker)).Result;
			if (item == null) {
				return false;
			}
			// When an EffectTrigger is present, Value and the base comparison are not used at all.
			if (EffectTrigger != null) {
				return EffectTrigger.IsMatch(item.EffectListUseTotal, context.Invoker);
			}
			return base.IsTriggeredActual(context);
		}

		public void FixReferenceValue(EventInvoker invoker)
		{
			if (EffectTrigger != null) {
				EffectTrigger.Value = TextUtility.ReplaceAllSpecialText(EffectTrigger.Value, invoker);
			}
			// Overwrites the stored references with their values resolved for this invoker, so
			// later checks use these fixed values.
			Reference.CharacterItemId = Reference.CharacterItemId.GetActualValue(invoker);
			Value = Value.GetActualValue(invoker);
		}

		protected override string CreateString(string header, Enum type)
		{
			// Especial looks the value up among item definitions, while Id looks it up among
			// character items; a failed lookup falls through to the base text.
			if ((CharacterItemVariableType)type == CharacterItemVariableType.Especial) { // 特別
				var especialItem = DataContainerManager.ItemContainer.Get(Value.Value);
				if (especialItem != null) {
					return string.Format("{0}が[{1}]{2}場合", header, especialItem.Name, GetConnectString("の"));
				}
			} else if ((CharacterItemVariableType)type == CharacterItemVariableType.Id) { // 個別
				var specificItem = DataContainerManager.CharacterItemContainer.Get(Value.Value);
				if (specificItem != null) {
					return string.Format("{0}が[{1}]{2}場合", header, specificItem.Name, GetConnectString("の"));
				}
			} else if ((CharacterItemVariableType)type == CharacterItemVariableType.SeriesId) { // 系統
				ItemSeries series = DataContainerManager.ItemSeriesContainer.Get(Value.Value);
				if (series != null) {
					// A series named 剣 gives {剣～}.
					var value = "{" + series.Name + "～}";
					return string.Format("{0}が{1}{2}場合", header, value, GetConnectString("の"));
				}
			}
			return base.CreateString(header, type);
		}

		public override string ToString()
		{
			string value = "";
			// The item prefix appears only when a reference id is set.
			if (!string.IsNullOrEmpty(Reference.CharacterItemId)) {
				value = string.Format("[{0}]の", Reference.CharacterItemId);
			}
			if (EffectTrigger != null) {
				return string.Format("{0}アイテムが{1}を{2}場合", value, EffectTrigger.ToString(), GetConnectString("含む"));
			} else {
				return CreateString(value + "アイテム", Reference.Type);
			}
		}
	}
}
