/*
 * The ConsumerType attributes name the trigger types this view is marked for. While loading, it
 * takes the column views from CreateColumnViews and splits them by their editable property's
 * IsOption flag. Main columns go into container and option columns into containerOption, in their
 * original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Enums;

namespace QuestNotesClientHtml.View.Main.Editor.Trigger
{
	[ConsumerType(typeof(VariableTrigger))]
	[ConsumerType(typeof(ActionTargetReactionTrigger))]
	[ConsumerType(typeof(EquipTrigger))]
	[ConsumerType(typeof(VariableCollectionTrigger))]
	[ConsumerType(typeof(RandomTrigger))]
	[ConsumerType(typeof(RoundTrigger))]
	[ConsumerType(typeof(MultiTrigger))]
	[ConsumerType(typeof(ItemTrigger))]
	[ConsumerType(typeof(SkillTrigger))]
	[ConsumerType(typeof(EffectTrigger))]
	[ConsumerType(typeof(CharacterItemTrigger))]
	[ConsumerType(typeof(CharacterSkillTrigger))]
	[ConsumerType(typeof(ActionOwnerReactionTrigger))]
	[ConsumerType(typeof(CharacterIdTrigger))]
	[ConsumerType(typeof(TargetActionTrigger))]
	[ConsumerType(typeof(RangeTrigger))]
	[ConsumerType(typeof(SideTrigger))]
	[ConsumerType(typeof(ActionTypeReactionTrigger))]
	[ConsumerType(typeof(SexTrigger))]
	[ConsumerType(typeof(AgeTrigger))]
	[ConsumerType(typeof(ConditionTrigger))]
	[ConsumerType(typeof(ClassTrigger))]
	[ConsumerType(typeof(TargetTrigger))]
	[ConsumerType(typeof(EffectTypeReactionTrigger))]
	[ConsumerType(typeof(EffectDependencyTypeReactionTrigger))]
	[ConsumerType(typeof(StatusTrigger))]
	[ConsumerType(typeof(ActionTrigger))]
	[ConsumerType(typeof(CountTrigger))]
	[ConsumerType(typeof(PlotTrigger))]
	[ConsumerType(typeof(EffectTypeReactionPassiveTrigger))]
	[ConsumerType(typeof(ActionTypeReactionPassiveTrigger))]
	public class DefaultTriggerEditorView : TriggerEditorViewBase<TriggerBase>
	{
		HtmlElement container;
		HtmlElement containerOption;

		public DefaultTriggerEditorView()
		{
			InitializeComponent();

			Loading += DefaultTriggerEditorView_Loading;
		}

		void DefaultTriggerEditorView_Loading(object sender, System.EventArgs e)
		{
			// ToList builds the columns once. Both Where filters below are lazy and would
			// otherwise each run CreateColumnViews again and produce different instances.
			List<EditorColumnView> columns = CreateColumnViews().ToList();

			IEnumerable<EditorColumnView> optionColumns = columns.Where(p => p.EditableProperty.IsOption);
			// The two filters are complements, so each column lands in exactly one container.
			IEnumerable<EditorColumnView> mainColumns = columns.Where(p => !p.EditableProperty.IsOption);

			// All main columns are added before any option column.
			foreach (var val in mainColumns)
			{
				Add(val, container);
			}

			foreach (var val in optionColumns)
			{
				Add(val, containerOption);
			}
		}


		private void InitializeComponent()
		{
			container = FindElement("container");
			containerOption = FindElement("containerOption");
		}
	}
}
