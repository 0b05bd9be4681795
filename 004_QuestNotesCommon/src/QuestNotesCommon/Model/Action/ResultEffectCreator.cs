/*
 * Turns a batch of resolved effects into follow-up condition effects: injure, knockout and coma.
 * Create first flattens the batch into the effects that took effect and hit, including their
 * chained effects. It then runs three passes over that list, each grouping damage by target and
 * comparing it with the character's stored damage and maximum stats. Every candidate condition is
 * dropped if the character's deny list rejects it. Output is lazy, so no character lookups run
 * until the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Model.Action
{
    public class ResultEffectCreator
    {
        /// <summary>
        /// Walks depth-first, yielding each parent before its chained effects. If an effect did not
        /// take effect or missed, its whole chain is skipped along with it.
        /// </summary>
        private IEnumerable<Effect.EffectData> FlatenEnabledEffectDatas(IEnumerable<Effect.EffectData> effects)
        {
            foreach (var effect in effects)
            {
                if (!effect.IsEffected())
                    continue;
                if (!effect.HitResult.IsHit())
                    continue;
                yield return effect;
                foreach (var e in FlatenEnabledEffectDatas(effect.ChainedEffect))
                {
                    yield return e;
                }
            }
        }

        public IEnumerable<Effect.EffectData> Create(IEnumerable<Effect.EffectData> effects)
        {
            // Built as a list once so the three passes below reuse the same flattened effects
            // instead of walking the tree again.
            var flatenEnabledEffects = FlatenEnabledEffectDatas(effects).ToList();


            // The order of the output is fixed: all injure effects, then all knockout effects,
            // then all coma effects.
            foreach (var effect in CreateInjureCondition(flatenEnabledEffects))
                yield return effect;

            foreach (var effect in CreateKnockoutCondition(flatenEnabledEffects))
                yield return effect;

            foreach (var effect in CreateComaCondition(flatenEnabledEffects))
                yield return effect;
        }

        private IEnumerable<Effect.EffectData> CreateKnockoutCondition(IEnumerable<Effect.EffectData> effects)
        {
            var items = effects.Where(p => p.HitResult.IsHit() && p.ActualType == Effect.EffectType.Damage || p.ActualType == Effect.EffectType.DamageSP).GroupBy(p => p.TargetCharacterId);
            foreach (var item in items)
            {
                var character = DataContainer.DataContainerManager.CharacterContainer.Get(item.Key);
                if (character == null)
                    continue;
                if (character.Condition.Any(p => p.Type == "knockout"))
                    continue;

                // Totals for each target across the batch, so several small hits count together.
                // Zero means no effect of that kind reached the target.
                var hp = GetTotal(item, Effect.EffectType.Damage);
                var sp = GetTotal(item, Effect.EffectType.DamageSP);
                // HP is checked first and wins; for example, max HP 20, 15 already taken and 5
                // more gives 20 >= 20, so knockout with will damage. The continue stops the SP
                // check from adding a second knockout.
                if (hp != 0 && character.DamageHP + hp >= character.RevisionData.HP)
                {
                    foreach (var effect in CreateKnockoutEffect(character, true))
                    {
                        yield return effect;
                    }
                    continue;
                }
                if (sp != 0 && character.DamageSP + sp >= character.RevisionData.SP && !character.IsObject())
                {
                    // An SP knockout only costs will if at least one SP damage effect on the
                    // target has visible effect text.
                    var isDamageWill = item.Any(p => p.ActualType == Effect.EffectType.DamageSP && p.IsVisibleEffectText);
                    foreach (var effect in CreateKnockoutEffect(character, isDamageWill))
                    {
                        yield return effect;
                    }
                    continue;
                }
            }
        }

        private IEnumerable<Effect.EffectData> CreateKnockoutEffect(Entity.Character targetCharacter, bool isDamageWill = true)
        {
            // Yields nothing for a character who is already knocked out.
            if (!targetCharacter.IsKnockedOut())
            {
                var effect = Utility.DefaultFactory.DefaultEffectFactory.CreateKnockoutEffect(targetCharacter);
                // A denied knockout ends the method, so no will damage or coma follows it.
                if (targetCharacter.RevisionData.DenyEffects.Any(p => p.IsDeny(effect)))
                    yield break;
                yield return effect;
                if (isDamageWill && !targetCharacter.IsObject())
                {
                    var damageWillEffect = Utility.DefaultFactory.DefaultEffectFactory.CreateDamageWillEffect(targetCharacter.Id);
                    if (targetCharacter.RevisionData.DenyEffects.Any(p => p.IsDeny(damageWillEffect)))
                        yield break;
                    yield return damageWillEffect;
                    // When current will is 1, a coma effect is added right after the will damage.
                    if (targetCharacter.CurrentWill == 1)
                    {
                        var comaEffect = CreateComaCondition(targetCharacter);
                        if (comaEffect != null)
                            yield return comaEffect;
                    }

                }
            }

        }

        /// <summary>
        /// Returns null rather than an effect for objects or when the coma is denied, so callers
        /// must check for null.
        /// </summary>
        private Effect.EffectData CreateComaCondition(Entity.Character character)
        {
            if (character.IsObject())
                return null;
            var effect = Utility.DefaultFactory.DefaultEffectFactory.CreateComaEffect(character.Id);
            if (character.RevisionData.DenyEffects.Any(p => p.IsDeny(effect)))
                return null;
            return effect;
        }

        private IEnumerable<Effect.EffectData> CreateComaCondition(IEnumerable<Effect.EffectData> effects)
        {
            // Unlike the knockout pass, will damage also counts here.
            var items = effects.Where(p => p.HitResult.IsHit() && (p.ActualType == Effect.EffectType.DamageWill || p.ActualType == Effect.EffectType.Damage || p.ActualType == Effect.EffectType.DamageSP)).GroupBy(p => p.TargetCharacterId);

            foreach (var item in items)
            {
                var character = DataContainer.DataContainerManager.CharacterContainer.Get(item.Key);
                if(character == null)
                    continue;
                if (character.Condition.Any(p => p.Type == "coma"))
                    continue;
                if (!IsToComa(item.ToList(), character))
                    continue;

                var effect = CreateComaCondition(character);
                if (effect == null)
                    continue;

                yield return effect;
            }
        }

        /// <summary>
        /// Any one of three thresholds is enough: total will damage reaches max will, or HP or SP
        /// damage reaches twice the maximum. For example, max HP 20, 30 already taken and 10 more
        /// gives 40 &gt;= 40.
        /// </summary>
        private bool IsToComa(List<Effect.EffectData> effects, Entity.Character character)
        {
            var will = GetTotal(effects, Effect.EffectType.DamageWill);
            var hp = GetTotal(effects, Effect.EffectType.Damage);
            var sp = GetTotal(effects, Effect.EffectType.DamageSP);

            if (will != 0 && character.DamageWill + will >= character.RevisionData.Will)
                return true;
            if (hp != 0 && character.DamageHP + hp >= character.RevisionData.HP * 2)
                return true;
            if (sp != 0 && character.DamageSP + sp >= character.RevisionData.SP * 2)
                return true;
            return false;
        }

        private IEnumerable<Effect.EffectData> CreateInjureCondition(IEnumerable<Effect.EffectData> effects)
        {
            var items = effects.Where(p => p.HitResult.IsHit() && p.ActualType == Effect.EffectType.Damage).GroupBy(p => p.TargetCharacterId);
            foreach (var item in items)
            {
                var character = DataContainer.DataContainerManager.CharacterContainer.Get(item.Key);
                if (character == null)
                    continue;
                if (character.Condition.Any(p => p.Type == "injure"))
                    continue;

                var hp = GetTotal(item, Effect.EffectType.Damage);
                // The double cast keeps the fraction instead of doing integer division. For
                // example, max HP 100, current HP 40 and 15 incoming gives 25 / 100 = 0.25, which
                // is below 0.3, so the target becomes injured.
                if ((double)(character.CurrentHP - hp) / character.RevisionData.HP < 0.3)
                {
                    Effect.EffectData effect = Utility.DefaultFactory.DefaultEffectFactory.CreateInjureEffect(character);
                    if (character.RevisionData.DenyEffects.Any(p => p.IsDeny(effect)))
                        continue;
                    yield return effect;
                }
            }
        }

        /// <summary>
        /// Sums ActualValue over effects of one type and returns 0 when there are none. The int Sum
        /// from LINQ throws OverflowException if the total overflows.
        /// </summary>
        private static int GetTotal(IEnumerable<Effect.EffectData> item, Effect.EffectType type)
        {
            return item.Where(p => p.ActualType == type).Select(p => p.ActualValue).Sum();
        }
    }
}
