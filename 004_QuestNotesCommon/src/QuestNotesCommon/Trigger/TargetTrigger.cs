/*
 * Counts the characters that the configured targets select and compares that count with a number
 * using a comparison operator. It copies the action, target action, effect and invoker from the
 * trigger context into a fresh target context. The text renders the targets as an And combination
 * followed by the count phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Target;

namespace QuestNotesCommon.Trigger
{
	[Description("指定する条件のキャラクターがいるかを判定します。")]
	[Header("条件キャラクター数")]
	public class TargetTrigger : TriggerBase, ITargetSelector
	{

		[Header("ターゲット")]
		[Description("絞り込む条件を指定します。")]
		public List<TargetBase> Targets
		{
			get;
			set;
		}

		[Header("オブジェクトを含める")]
		[Description("対象にオブジェクトを含めるかを指定します。")]
		public bool IsIncludedObject
		{
			get;
			set;
		}

		[Header("戦闘不能を含める")]

		[Description("対象の絞り込み方法に戦闘不能を含めるかを指定します。")]
		public bool IsIncludedObjectKnockouted
		{
			get;
			set;
		}

		
		[Description("演算子を選択します。")]
		[Header("演算子")]
		public ComparisonOperator Type
		{
			get;
			set;
		}

		[CommandControlMember(CommandControlMemberType.Number)]
		[Description("絞り込んだ結果数の条件を指定します。")]
		[Header("値")]
		[Required]
		public VariableProperty<int> Value
		{
			get;
			set;
		}

		


		public TargetTrigger()
		{
			this.Targets = new List<TargetBase>();

			// The default count is 1.
			this.Value =1;

		}

		
		protected override bool IsTriggeredActual(TriggerContext context)
		{
			TargetContext targetContext = new TargetContext(context.Actor)
			{
				TargetActionData = context.TargetActionData,
				ActionData = context.ActionData,
				EffectData = context.EffectData,
                Invoker = context.Invoker,
			};

			// Only the number of character ids is used, so a result that carries just a location
			// counts as 0.
			var ids = this.GetTargetResult(targetContext, null).TargetCharacterIds.Count();

			// Unlike StatusTrigger, the revision is not added to this number.
			var value = this.Value.GetActualValue(context.Invoker);

			return this.Type.IsMatch(ids, value);
		}
		public override EditableTimingType EditableTimingType
		{
			get
			{
				return EditableTimingType.All | EditableTimingType.NotNest;
			}
		}
		public override string ToString()
		{

			string str = "";
			// Exactly one with Equal and zero with Equal get dedicated phrases; every other
			// combination shows the number followed by the operator's label.
			if (Value == "1" && Type == ComparisonOperator.Equal)
			{

				str = "いる";
			}
			else if (Value == "0" && Type == ComparisonOperator.Equal)
			{
				str = "いない";
			}
			else
			{
				string conjunction = LabelAttribute.GetText(Type, "conjunction");
				str = string.Format("{0}体{1}", this.Value, conjunction);
			}

			if (this.Targets.Any())
			{

				// A temporary And combination is used only to join the target texts the same way
				// MultiTarget does.
				MultiTarget m = new MultiTarget()
				{
					MultiTargetType = MultiTargetType.And,
					Targets = this.Targets

				};
				return string.Format("{1}が{0}場合",this.GetConnectString(str), m.ToString());
			}
			else
			{
				// With no targets, the text refers to characters on the board in general.
				return string.Format("ボードにキャラクターが{0}場合",this.GetConnectString(str));
			}
			
		}
	}
}
