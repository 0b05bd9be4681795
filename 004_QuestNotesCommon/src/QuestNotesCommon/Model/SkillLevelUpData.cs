/*
 * Builds the list of level-up choices for a character's skill, each pairing a template EffectData
 * with a display header. GetLevelUpDatas walks the skill's effect tree through
 * FindIncreasableEffect and groups the results by Index. It offers a flat +1 Support for each
 * group, then adds hit-check and SP-cost options depending on the skill's timing and SP. The dice
 * options and most extra options depend on CharacterSkill.IsBeforeLastLevelUp and on how many
 * matching entries the skill already owns in EffectListOwn.
 */
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Model
{
	using Json = PhoneGapSharpCore.Json;
	public class SkillLevelUpData:StructuralObjectBase
	{
		public EffectData EffectData { get; set; }

		[Json.Bindable] public string Header { get; set; }

		public SkillLevelUpData(EffectData effectData, string header)
		{
			Header = header;
			EffectData = effectData;
		}

		public override string ToString()
		{
			return Header;
		}

        private static bool IsAvailableIndex(CharacterSkill characterSkill, EffectData effectData)
        {
            // Before the last level-up every index qualifies; afterwards only effects with Index
            // below 10 can still be raised.
            if (characterSkill.IsBeforeLastLevelUp()) return true;
            return effectData.Index < 10;
        }

        private static int MaxSameStatusEffectCount(IEnumerable<EffectData> efffect)
        {
            // Counts Status effects per DependencyStatus and takes the largest count, e.g. two Atk
            // and one Hit effects give 2; non-Status effects are ignored.
            var values = efffect.Where(p => p.ClientEffectType == EffectType.Status).GroupBy(p => p.DependencyStatus).Select(p => p.Count());
            // With no Status effects in the group, the header still shows +1.
            if (!values.Any()) return 1;
            return values.Max();
        }

        public const int RequreCP = 3;

        public static IEnumerable<SkillLevelUpData> GetLevelUpDatas(CharacterSkill characterSkill)
        {
            // Supportはプロパティ変化に寄与するものでつくる
            foreach (var item in FindIncreasableEffect(characterSkill.Skill.EffectList)
                .Where(p => IsAvailableIndex(characterSkill,p))
                .GroupBy(p => p.Index)
                )
            {                
                // A group from GroupBy is never empty, so the first effect's name labels every
                // effect sharing this Index.
                var effectName = item.FirstOrDefault().GetEffect().Name;

                // The template holds only a Support value of 1 and reaches the grouped effects
                // through Index alone.
                var template = new EffectData() { ValueInt = 1, ClientEffectType = EffectType.Support };
                template.Index = item.Key;
                // The header number can exceed 1 when one index covers several Status effects on
                // the same DependencyStatus.
                yield return new SkillLevelUpData(template, string.Format("{0} +{1}", effectName, MaxSameStatusEffectCount(item)));


                // The dice swap (+1d, -2) is offered only when every effect at this index passes
                // CanDiceSupport and the skill owns exactly two Support entries for the index,
                // e.g. after two +1 picks; a third pick makes the count 3 and removes the option.
                if (item.All(p=>CanDiceSupport(p)) && characterSkill.IsBeforeLastLevelUp() && characterSkill.EffectListOwn.Where(p => p.ClientEffectType == EffectType.Support && p.Index == item.Key).Count() == 2)
                {
                    var template2 = new EffectData() { ValueInt = -2, ValueDiceInt = 1, ClientEffectType = EffectType.Support };
                    template2.Index = item.Key;
                    yield return new SkillLevelUpData(template2, string.Format("{0} +1d -2", effectName));
                }

            }

            foreach (var item in FindIncreasableEffectSpecial(characterSkill.Skill.EffectList))
            {
                yield return item;
            }

            // Only Action-timing skills whose effects pass the dodge-or-resist recurrence check
            // get hit-check options.
            if (characterSkill.Skill.SkillTimingType == SkillTimingType.Action)
            {
                // 攻撃判定変更
                if (EffectUtility.RecurrenceCheck(characterSkill.Skill.EffectList, p => p.IsDodgeable || p.IsResistable))
                {
                    var upEffect = new EffectData()
                    {
                        ClientEffectType = EffectType.Status,
                        DependencyStatus = Statuses.Hit,
                        ValueInt = 1
                    };

                    yield return new SkillLevelUpData(upEffect, string.Format("{0} +1", "命中判定"));

                    // Uses the same exactly-two rule as the Support dice swap, counted over owned
                    // Status effects on Hit.
                    if (characterSkill.IsBeforeLastLevelUp() && characterSkill.EffectListOwn.Where(p => p.ClientEffectType == EffectType.Status && p.DependencyStatus == Statuses.Hit).Count() == 2)
                    {
                        var diceEffect = new EffectData()
                        {
                            ClientEffectType = EffectType.Status,
                            DependencyStatus = Statuses.Hit,
                            ValueInt = -2,
                            ValueDiceInt = 1
                        };

                        yield return new SkillLevelUpData(diceEffect, string.Format("{0} +1d -2", "命中判定"));
                    }
                }
            }

            // SPコストダウン
            if (characterSkill.IsBeforeLastLevelUp()
                && characterSkill.Skill.SkillTimingType != SkillTimingType.Active
                && characterSkill.Skill.SP > 1
                && characterSkill.Skill.SP != Skill.NonActiveSkillAP)
            {

                // Offered only before the last level-up, for non-Active skills whose SP is above 1
                // and not Skill.NonActiveSkillAP, so a 1-SP skill gets no cost option; the
                // template stores +1 on SP while the header reads -1.
                var upEffect = new EffectData()
                {
                    ClientEffectType = EffectType.Status,
                    DependencyStatus = Statuses.SP,
                    ValueInt = 1
                };

                yield return new SkillLevelUpData(upEffect, string.Format("{0} -1", "消費SP"));
            }
        }
        
        private static IEnumerable<SkillLevelUpData> FindIncreasableEffectSpecial(IEnumerable<EffectData> effects)
        {
            foreach (var item in effects)
            {
                if (item.ChainedEffect == null) continue;
                foreach (var result in FindIncreasableEffectSpecial(item.ChainedEffect))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// 強化可能な子エフェクトを探す。
        /// </summary>
        private static IEnumerable<EffectData> FindIncreasableEffect(IEnumerable<EffectData> effects)
        {
            // Searches depth-first, so each effect is yielded before the effects under its
            // condition and its chain, and group order follows tree order.
            foreach (var item in effects)
            {
                // Index 0 entries are not yielded themselves, but their nested effects are still
                // searched.
                if (item.Index != 0) yield return item;// 自分自身参照エフェクトの場合はParentを参照

                if (item.ClientEffectType == EffectType.GetCondition)
                {
                    // GetCondition effects keep their nested effects in the condition's
                    // EffectList, reached through GetEffect.
                    var gce = item.GetEffect() as QuestNotesCommon.Effect.GetConditionEffect;
                    foreach (var result in FindIncreasableEffect(gce.Condition.EffectList))
                    {
                        yield return result;
                    }
                }

                if (item.ChainedEffect != null)
                {
                    foreach (var result in FindIncreasableEffect(item.ChainedEffect))
                    {
                        yield return result;
                    }
                }
                
            }
        }        

        /// <summary>
        /// Valueに置換可能な数値があるなら
        /// </summary>
        private static bool CanDiceSupport(EffectData effectData)
        {
            switch (effectData.ClientEffectType)
            {
                case EffectType.Damage:
                case EffectType.DamageAP:
                case EffectType.DamageSP:
                case EffectType.Recover:
                case EffectType.RecoverAP:
                case EffectType.RecoverSP:
                case EffectType.Resist:
                case EffectType.Dodge:
                case EffectType.ReduceDamage:
                    // These types qualify whatever their current dice value.
                    return true;
            }

            // Any other type needs a nonzero dice value before its type and status are checked.
            if(effectData.ValueDiceInt == 0) return false;

            if(effectData.ClientEffectType == EffectType.Status)
            {
                // Status effects qualify only for Matk, Atk, Hit, Flee and Resist.
                switch(effectData.DependencyStatus)
                {
                    case Statuses.Matk:
                    case Statuses.Atk:
                    case Statuses.Hit:
                    case Statuses.Flee:
                    case Statuses.Resist:
                        return true;
                }
            }

            return false;
        }
	}
}
