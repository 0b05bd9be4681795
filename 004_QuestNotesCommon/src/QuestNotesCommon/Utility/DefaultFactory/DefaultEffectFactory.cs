/*
 * Wraps preset conditions from DefaultConditionFactory in GetCondition effects aimed at one
 * character, storing each condition serialized in the effect's Tag. All condition-granting methods
 * start from CreateGetConditionEffect, so they share its types, visible text and ActualValue of 1.
 * The injure and knockout variants take a Character so they can rename the condition for object
 * targets. CreateDamageWillEffect builds a hidden DamageWill effect with no Tag.
 */
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility.DefaultFactory;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Utility.DefaultFactory
{
	public static class DefaultEffectFactory
	{
		public static EffectData CreateSkillInterruptEffect(string targetCharacterId, string skillId, SkillLimitType type)
		{
			var effectData = CreateGetConditionEffect(targetCharacterId);
			effectData.Tag = SerializeUtility.Serialize<Condition>(DefaultConditionFactory.CreateSkillInterrupt(skillId, type));
			return effectData;
		}

		public static EffectData CreateComaEffect(string targetCharacterId)
		{
			var effectData = CreateGetConditionEffect(targetCharacterId);
			effectData.Tag = SerializeUtility.Serialize<Condition>(DefaultConditionFactory.CreateComa());
			return effectData;
		}

		/// <summary>
		/// Takes the whole Character because IsObject chooses the name; the rename happens before
		/// serializing, so the Tag holds the renamed condition.
		/// </summary>
		public static EffectData CreateInjureEffect(Character targetCharacter)
		{
			var effectData = CreateGetConditionEffect(targetCharacter.Id);
			var condition = DefaultConditionFactory.CreateInjure();
			if (targetCharacter.IsObject())
			{
				condition.Name = "損傷";
			}
			effectData.Tag = SerializeUtility.Serialize<Condition>(condition);
			return effectData;
		}

		public static EffectData CreateKnockoutEffect(Character targetCharacter)
		{
			var effectData = CreateGetConditionEffect(targetCharacter.Id);
			var condition = DefaultConditionFactory.CreateKnockout();
			if (targetCharacter.IsObject())
			{
				condition.Name = "破壊";
			}
			effectData.Tag = SerializeUtility.Serialize<Condition>(condition);
			return effectData;
		}

		/// <summary>
		/// Common base for every condition-granting effect; ClientEffectType and ActualType are
		/// both GetCondition, and the caller fills Tag.
		/// </summary>
		private static EffectData CreateGetConditionEffect(string targetCharacterId)
		{
			return new EffectData
			{
				ClientEffectType = EffectType.GetCondition,
				ActualType = EffectType.GetCondition,
				IsVisibleEffectText = true,
				TargetCharacterId = targetCharacterId,
				ActualValue = 1
			};
		}

		/// <summary>
		/// Unlike the GetCondition effects, this one sets IsVisibleEffectText to false.
		/// </summary>
		public static EffectData CreateDamageWillEffect(string targetCharacterId)
		{
			return new EffectData
			{
				ClientEffectType = EffectType.DamageWill,
				ActualType = EffectType.DamageWill,
				TargetCharacterId = targetCharacterId,
				ActualValue = 1,
				IsVisibleEffectText = false
			};
		}
	}
}
