/*
 * Checks a character's status against a configured number using a comparison operator, or, for
 * boolean statuses, returns the flag directly. The character comes from the base class helper
 * using the invoker and actor. The configured number is shifted by the revision applied through
 * TriggerBase, and TriggerBase inverts the result for counter triggers. The same settings build
 * the descriptive text.
 */
using System;
using System.Xml.Serialization;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Trigger
{
	[Description("キャラクターのステータスで判定します。")]
	[Header("ステータス")]
	public class StatusTrigger : CharacterTriggerBase
	{

		[CommandControlMember(CommandControlMemberType.Number)]
		[Required]
		[Description("判定する値を設定します。")]
		[Header("値")]
		public VariableProperty<int> Value
		{
			get;
			set;
		}


		[Header("パーセント")]
		[Description("値を百分率にするかどうかを設定します。")]
		public bool IsPercent
		{
			get;
			set;
		}

		[Description("どのステータスで判定するか選択します。")]
		[Header("ステータス")]
		public Statuses Status
		{
			get;
			set;
		}

		[Header("演算子")]
		[Description("演算子を選択します。")]
		public ComparisonOperator Type
		{
			get;
			set;
		}

		/// <summary>
		/// The defaults compare current HP for equality with 0.
		/// </summary>
		public StatusTrigger()
		{
			this.Value = 0;
			this.Status = Statuses.CurrentHP;
			this.Type = ComparisonOperator.Equal;

		}

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			Character character = this.GetCharacterOrDefault(context.Invoker, context.Actor);

			if (character != null)
			{
				// Boolean statuses return their flag directly, so Value, Type and IsPercent have
				// no effect on them.
				if (this.Status == Statuses.IsPartyMember)
				{
					return character.IsPartyMember;
				}

				if (this.Status == Statuses.IsVisible)
				{
					return character.IsVisible;
				}
				if (this.Status == Statuses.IsLocal)
				{
					return character.IsLocal;
				}
				if (this.Status == Statuses.IsAttachedBy)
				{
					// Without effect data there is nothing to compare the attacher with, so the
					// check fails.
					if (context.EffectData != null)
					{
						return (character.Id == context.EffectData.AttachedBy);
					}
					return false;
				}



				var targetValue = GetTargetValue(character);

				// The revision is added to the configured number, not to the character's value;
				// for example, Value 50 with revision 10 compares the status against 60.
				var value = this.Value.GetActualValue(context.Invoker) + this.Revision;

				return this.Type.IsMatch(targetValue, value);
			}
			return false;
		}

		private int GetTargetValue(Character character)
		{
			int targetValue = 0;
			if (this.Status == Statuses.CurrentHP)
			{
				targetValue = character.CurrentHP;
				if (this.IsPercent)
				{
					// The percentage is truncated toward zero: 37 current out of 50 gives 74, and
					// 1 out of 3 gives 33.33, stored as 33.
					targetValue = (int)(((double)character.CurrentHP / (double)character.RevisionData.HP) * 100);
				}
			}
			else if (this.Status == Statuses.CurrentSP)
			{
				targetValue = character.CurrentSP;
				if (this.IsPercent)
				{
					targetValue = (int)(((double)character.CurrentSP / (double)character.RevisionData.SP) * 100);
				}


			}
			else if (this.Status == Statuses.CurrentAP)
			{
				targetValue = character.CurrentAP;
				if (this.IsPercent)
				{
					targetValue = (int)(((double)character.CurrentAP / (double)character.RevisionData.AP) * 100);
				}


			}
			else if (this.Status == Statuses.CurrentWill)
			{
				targetValue = character.CurrentWill;
				if (this.IsPercent)
				{
					targetValue = (int)(((double)character.CurrentWill / (double)character.RevisionData.Will) * 100);
				}


			}
			else if (this.Status == Statuses.Type)
			{
				// The character type is returned as is, so IsPercent does not apply to it.
				return character.CharacterBase.Type;
			}
			else
			{

				// Any other status is read through the character's generic status lookup.
				targetValue = character.GetStatusValue(this.Status);

			}
			return targetValue;
		}


		public override string ToString()
		{

			if (this.Status.IsBooleanStatus())
			{
				return string.Format("{0}{1}{2}場合", this.GetStringPrefix("が"), LabelAttribute.GetText(this.Status, null), this.GetConnectString("の"));
			}

			string conjunction = LabelAttribute.GetText(Type, "conjunction");
			// With no invoker, the number shown is the value resolved without a character, plus
			// the revision.
			int value = this.Value.GetActualValue(null) + this.Revision;
			if (this.Status == Statuses.Type)
			{
				// For Type, the number is shown as the matching character type label instead of a
				// figure.
				CharacterType t = Utility.EnumUtility.ToEnum<CharacterType>(value);

				return string.Format("{0}{1}{2}場合", GetStringPrefix("が"), LabelAttribute.GetText(t, null), GetConnectString(conjunction));
			}
			if (this.IsPercent)
			{
				return string.Format("{0}{1}が{2}%{3}場合", this.GetStringPrefix("の"), LabelAttribute.GetText(this.Status, null), value, GetConnectString(conjunction));
			}
			else
			{
				return string.Format("{0}{1}が{2}{3}場合", this.GetStringPrefix("の"), LabelAttribute.GetText(this.Status, null), value, GetConnectString(conjunction));
			}
		}
	}
}
