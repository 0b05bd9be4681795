/*
 * Builds the preset status conditions as new Condition objects, one static method per kind. Each
 * method fills an effect list, a Type key taken from the string constants, a display name,
 * visibility and a thumbnail. Most presets use the period from CreateDefaultPeriod; coma, injure
 * and knockout set no period, and sleep adds an end trigger to its own copy. CreateSkillInterrupt
 * works differently: it builds a hidden condition whose Type is keyed to one skill and whose
 * single trigger effect chains an interrupt. Each call returns a fresh instance, so a caller may
 * change one without affecting others.
 */
using System;
using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Utility.DefaultFactory
{
	public static class DefaultConditionFactory
	{
		/// <summary>
		/// Prepended to a skill id in CreateSkillInterrupt so that each blocked skill gets its own
		/// Type value; for skill id "s1" the Type becomes "_skillforbit_s1".
		/// </summary>
		public const string SkillForbitPrefix = "_skillforbit_";

		/// <summary>
		/// Type keys for the preset conditions; each preset method sets Type from exactly one of
		/// these constants.
		/// </summary>
		public const string ConditionTypeComa = "coma";
		public const string ConditionTypeInjure = "injure";
		public const string ConditionTypeKnockout = "knockout";
		public const string ConditionTypeSleep = "sleep";
		public const string ConditionTypeTerror = "terror";
		public const string ConditionTypeRage = "rage";
		public const string ConditionTypeParalysis = "paralyse";
		public const string ConditionTypePressure = "pressure";
		public const string ConditionTypeLethargy = "lethargy";
		public const string ConditionTypeSilent = "silent";
		public const string ConditionTypePoison = "poison";

		/// <summary>
		/// Poison is the only preset here that deals damage: its one Round effect chains a Damage
		/// effect with ValueInt 2, so the damage sits under the Round effect rather than at the top
		/// of the list.
		/// </summary>
		public static Condition CreatePoison()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			var damageEffect = new EffectData { ClientEffectType = EffectType.Damage, ValueInt = 2 };
			effects.Add(new EffectData { ClientEffectType = EffectType.Round, ChainedEffect = new System.Collections.ObjectModel.ObservableCollection<EffectData>() { damageEffect } });
			condition.EffectList = effects;
			condition.IsVisible = true;
			condition.Type = DefaultConditionFactory.ConditionTypePoison;
			condition.Name = "毒";
			condition.ConditionPeriod = CreateDefaultPeriod();
			condition.Thumbnail = "https://storage.example/assets/91587f53-45bb-46be-a5ea-d78fd39c2cd6";
			return condition;
		}

		/// <summary>
		/// Holds a single StatusCondition effect that restricts ConditionType.Spell; the lethargy,
		/// pressure, paralysis, rage and terror presets use the same one-effect shape with a
		/// different ConditionType.
		/// </summary>
		public static Condition CreateSilent()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Spell });
			condition.EffectList = effects;
			condition.IsVisible = true;
			condition.Type = DefaultConditionFactory.ConditionTypeSilent;
			condition.Name = "沈黙";
			condition.ConditionPeriod = CreateDefaultPeriod();
			condition.Thumbnail = "https://storage.example/assets/0a7e7f6d-cd4e-4591-abe0-90d3524bab8f";
			return condition;
		}

		public static Condition CreateLethargy()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Will });
			condition.EffectList = effects;
			condition.IsVisible = true;
			condition.Type = DefaultConditionFactory.ConditionTypeLethargy;
			condition.Name = "無気力";
			condition.ConditionPeriod = CreateDefaultPeriod();
			condition.Thumbnail = "https://storage.example/assets/65231b9c-acb2-41e5-99aa-dbf18218dd9f";
			return condition;
		}

		public static Condition CreatePressure()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Move });
			condition.EffectList = effects;
			condition.IsVisible = true;
			condition.Type = DefaultConditionFactory.ConditionTypePressure;
			condition.Name = "重圧";
			condition.ConditionPeriod = CreateDefaultPeriod();
			condition.Thumbnail = "https://storage.example/assets/907961ad-b94e-4991-bf8d-240ae741f73a";
			return condition;
		}

		public static Condition CreatePararize()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Arts });
			condition.EffectList = effects;
			condition.IsVisible = true;
			condition.Type = DefaultConditionFactory.ConditionTypeParalysis;
			condition.Name = "麻痺";
			condition.ConditionPeriod = CreateDefaultPeriod();
			condition.Thumbnail = "https://storage.example/assets/69c3e564-de77-4d0f-9abb-a356f19916e9";
			return condition;
		}

		/// <summary>
		/// Returns a new ConditionPeriod on each call, so the Trigger that CreateSleep sets on its
		/// copy does not reach other conditions; every caller gets Round 1 with IsDiceHalf set.
		/// </summary>
		private static ConditionPeriod CreateDefaultPeriod()
		{
			return new ConditionPeriod { Round = 1, IsDiceHalf = true };
		}

		public static Condition CreateRage()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Reaction });
			condition.EffectList = effects;
			condition.IsVisible = true;
			condition.Type = DefaultConditionFactory.ConditionTypeRage;
			condition.Name = "激怒";
			condition.ConditionPeriod = CreateDefaultPeriod();
			condition.Thumbnail = "https://storage.example/assets/0f556aff-e3b2-4e1f-876a-d7d3ded3dd8a";
			return condition;
		}

		/// <summary>
		/// Terror restricts only ConditionType.Action, while sleep, coma and knockout restrict both
		/// Action and Reaction.
		/// </summary>
		public static Condition CreateTerror()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Action });
			condition.EffectList = effects;
			condition.IsVisible = true;
			condition.Type = DefaultConditionFactory.ConditionTypeTerror;
			condition.Name = "恐怖";
			condition.ConditionPeriod = CreateDefaultPeriod();
			condition.Thumbnail = "https://storage.example/assets/6eee38df-74a3-44e5-acc4-a0f5192696c5";
			return condition;
		}

		/// <summary>
		/// Sleep restricts Action and Reaction like coma and knockout, but it is the only one of
		/// the three with a period, and that period also carries a trigger.
		/// </summary>
		public static Condition CreateSleep()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Action });
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Reaction });
			condition.EffectList = effects;
			condition.IsVisible = true;
			condition.Type = DefaultConditionFactory.ConditionTypeSleep;
			condition.Name = "睡眠";
			// The period is held in a local so that the EffectTypeReactionTrigger on Damage can be
			// attached before assignment; no other preset's period gets a trigger.
			var period = CreateDefaultPeriod();
			period.Trigger = new EffectTypeReactionTrigger { EffectType = EffectType.Damage };
			condition.ConditionPeriod = period;
			condition.Thumbnail = "https://storage.example/assets/d5c5e7ff-d5d6-4957-9a47-2c5294516fdd";
			return condition;
		}

		/// <summary>
		/// Uses the same two restrictions as sleep, but assigns no ConditionPeriod, so its duration
		/// rests on whatever a new Condition holds by default.
		/// </summary>
		public static Condition CreateComa()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Action });
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Reaction });
			condition.EffectList = effects;
			condition.Type = DefaultConditionFactory.ConditionTypeComa;
			condition.IsVisible = true;
			condition.Thumbnail = "https://storage.example/assets/49ad4dcb-6c65-4958-8e94-ef364d6cb9bc";
			condition.Name = "昏睡";
			return condition;
		}

		/// <summary>
		/// Injure carries an empty effect list and no period; DefaultEffectFactory renames it when
		/// the target is an object.
		/// </summary>
		public static Condition CreateInjure()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			condition.EffectList = effects;
			condition.Type = DefaultConditionFactory.ConditionTypeInjure;
			condition.Name = "重傷";
			condition.IsVisible = true;
			condition.Thumbnail = "https://storage.example/assets/9fb4a34e-bdab-4f4e-9ef2-d134c9d5aaa6";
			return condition;
		}

		/// <summary>
		/// Knockout restricts Action and Reaction and sets no period; DefaultEffectFactory renames
		/// it for object targets.
		/// </summary>
		public static Condition CreateKnockout()
		{
			var condition = new Condition();
			var effects = new List<EffectData>();
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Action });
			effects.Add(new EffectData { ClientEffectType = EffectType.StatusCondition, ConditionType = ConditionType.Reaction });
			condition.EffectList = effects;
			condition.Type = DefaultConditionFactory.ConditionTypeKnockout;
			condition.Name = "気絶";
			condition.IsVisible = true;
			condition.Thumbnail = "https://storage.example/assets/3e19cb8a-fee5-4b0c-8a45-030126585f3a";
			return condition;
		}

		/// <summary>
		/// Builds a hidden per-skill condition: a Trigger effect is bound to an
		/// ActionTypeReactionTrigger for ActionType.Skill with TargetId set to skillId, and an
		/// Interrupt effect is chained under it.
		/// </summary>
		public static Condition CreateSkillInterrupt(string skillId, SkillLimitType type)
		{
			var condition = new Condition();
			List<EffectData> effects = new List<EffectData>();

			var triggerEffect = new EffectData { ClientEffectType = EffectType.Trigger };
			var skillTrigger = new TriggerEffect
			{
				Trigger = new ActionTypeReactionTrigger { ActionType = ActionType.Skill, TargetId = skillId },
				EffectData = triggerEffect
			};
			// DataReflect runs once both Trigger and EffectData are set on the TriggerEffect; the
			// Interrupt effect is added to triggerEffect's chain afterwards.
			skillTrigger.DataReflect();
			triggerEffect.ChainedEffect.Add(new EffectData { ClientEffectType = EffectType.Interrupt });

			effects.Add(triggerEffect);

			condition.EffectList = effects;
			// The skill id becomes part of Type, so interrupt conditions for different skills
			// carry different Type values.
			condition.Type = SkillForbitPrefix + skillId;
			condition.IsVisible = false;

			// Only SkillLimitType.Scene sets Expiration, to 255; any other type leaves Expiration
			// at the Condition default.
			if (type == SkillLimitType.Scene)
			{
				condition.Expiration = 255;
			}

			return condition;
		}
	}
}
