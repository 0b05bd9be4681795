/*
 * Computes an effect's integer value. It starts from the base value, then adds the actor's
 * strength in the effect's element and damage type. When opposing values are included, it
 * subtracts the target's matching defences, the target's opposite-status bonus and a dice roll,
 * and then applies the target's tolerances. A value modifier can rework the sum, and the result is
 * clamped at zero. SetEffect and DataReflect store DamageType, ElementType and ValueModifier in
 * EffectData's tag as one ElementValueData object. ReduceDamageEffect and DamageEffectBase
 * instances skip that storage. An element or damage type left at Non falls back to the actor's own
 * RevisionData values.
 */
using System.Collections.Generic;
using System.Linq;
using Bridge;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// Subclasses supply the rest of the effect behaviour; this base only adds element, damage type
    /// and tolerance handling to the inherited value calculation.
    /// </summary>
    public abstract class ElementalValueEffectBase : ValueEffectBase
    {
        #region プロパティ

        [Header("タイプ")]
        [Description("ダメージの種類を設定します。")]
        public DamageType DamageType
        {
            get;
            set;
        }

        [Header("属性")]
        [Description("属性を設定します。")]
        public ElementType ElementType
        {
            get;
            set;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Gives "" when ElementType is Non and otherwise "(" plus the element's text plus ")". The
        /// second check closes the parenthesis only when the first one opened it.
        /// </summary>
        protected virtual string GetElementText()
        {
            string result = "";

            if (ElementType != ElementType.Non)
            {
                result += string.Format(
                    "({0}",
                    ElementType.GetText()
                );
            }

            if (!string.IsNullOrEmpty(result))
            {
                result += ")";
            }

            return result;
        }

        protected override void SetEffect()
        {
            // The exclusion applies to derived types too, since `is` matches subclasses. For
            // those, the three properties are not read from the tag here. If the tag holds no
            // ElementValueData, the current property values are kept.
            if (!(this is ReduceDamageEffect) && !(this is DamageEffectBase))
            {
                var data = EffectData.GetTagObject<ElementValueData>();
                if (data != null)
                {
                    DamageType = data.DamageType;
                    ElementType = data.ElementType;
                    ValueModifier = data.ValueModifier;
                }
            }

            base.SetEffect();
        }

        protected override int GetEffectValue(IActionData currentData, IActionData target = null, bool includeOppositeValue = true)
        {
            int effectValue = base.GetEffectValue(currentData, target, includeOppositeValue);

            var characterData = currentData.Character;
            // The target is looked up from EffectData.TargetCharacterId, not from the target
            // argument. An unknown id yields a blank Character, so the RevisionData reads below
            // still have an object.
            var targetData = DataContainerManager.CharacterContainer.Get(EffectData.TargetCharacterId) ?? new Character();

            var elementType = ElementType;
            // Non means "use the actor's own element", so an effect with no element of its own
            // follows the character's current element.
            if (elementType == ElementType.Non)
            {
                elementType = characterData.RevisionData.ElementType;
            }
            // Example: Fire with actor Fire 5 and target FireDef 2 adds 3; with
            // includeOppositeValue false it adds 5.
            effectValue += CalculateElementValue(elementType, characterData, targetData, includeOppositeValue);

            var damageType = DamageType;
            if (damageType == DamageType.Non)
            {
                damageType = characterData.RevisionData.DamageType;
            }
            effectValue += CalculateDamagetTypeValue(damageType, characterData, targetData, includeOppositeValue);

            // The modifier sees the total after both element and damage-type additions, not just
            // the base value.
            if(ValueModifier != null)
            {
                effectValue = ValueModifier.Apply(currentData, EffectData, effectValue);
            }

            // The opposite-status reduction happens after the modifier and before tolerances, so
            // tolerances act on the reduced value.
            effectValue = OnBeforeModififyValue(includeOppositeValue, effectValue, targetData);

            // Tolerances use the resolved types, including the fallbacks from RevisionData, not
            // the raw property values.
            if (includeOppositeValue)
            {
                var tolerants = GetTolerants(elementType, damageType, targetData);
                effectValue = EffectUtility.ApplyTolerant(effectValue, tolerants);
            }

            // Example: a value of 4 reduced by defences of 7 gives -3, which is returned as 0, so
            // the effect never yields a negative amount.
            if (effectValue < 0)
            {
                effectValue = 0;
            }

            return effectValue;
        }

        public override string ToExpression(Character character)
        {
            if (ValueModifier != null)
            {
                return ValueModifier.ToExpression(character, EffectData);
            }
            return EffectData.ToExpression();
        }

        /// <summary>
        /// Only when opposing values are counted and DependencyStatus has an opposite status
        /// (anything but Statuses.Non). It subtracts the target's bonus for that status plus a
        /// DiceUtility.Roll(6, …) result using the target's dice count for it. Virtual, so
        /// subclasses can change this step.
        /// </summary>
        protected virtual int OnBeforeModififyValue(bool includeOppositeValue, int value, Character targetCharacter)
        {
            if (includeOppositeValue == true)
            {
                if (EffectData.DependencyStatus.GetOppositeStatus() != Enums.Statuses.Non)
                {
                    var targetBonusValue = targetCharacter.GetStatusBonusValue(EffectData.DependencyStatus.GetOppositeStatus());
                    value -= targetBonusValue;
                    value -= DiceUtility.Roll(6, targetCharacter.GetStatusDice(EffectData.DependencyStatus.GetOppositeStatus()));
                }
            }
            return value;
        }

        /// <summary>
        /// Blow, Cut and Sting take the actor's matching stat and subtract the target's matching
        /// defence when asked. Any other type, Non included, gives 0.
        /// </summary>
        private int CalculateDamagetTypeValue(DamageType damageType, Character character, Character targetChracter, bool incluceOppositeValue)
        {
            int effectValue = 0;
            if (damageType == DamageType.Blow)
            {
                effectValue = character.RevisionData.Blow;
            }
            else if (damageType == DamageType.Cut)
            {
                effectValue = character.RevisionData.Cut;
            }
            else if (damageType == DamageType.Sting)
            {
                effectValue = character.RevisionData.Sting;
            }

            if (incluceOppositeValue)
            {
                if (damageType == DamageType.Blow)
                {
                    effectValue -= targetChracter.RevisionData.BlowDef;
                }
                else if (damageType == DamageType.Cut)
                {
                    effectValue -= targetChracter.RevisionData.CutDef;
                }
                else if (damageType == DamageType.Sting)
                {
                    effectValue -= targetChracter.RevisionData.StingDef;
                }
            }
            return effectValue;
        }

        /// <summary>
        /// The checks are independent ifs, but since elementType holds one value at most one branch
        /// matches. Non or any unlisted element gives 0.
        /// </summary>
        private int CalculateElementValue(ElementType elementType, Character character, Character targetChracter, bool includeOppositeValue)
        {
            int effectValue = 0;
            if (elementType == ElementType.Dark)
            {
                effectValue = character.RevisionData.Dark;
            }
            if (elementType == ElementType.Earth)
            {
                effectValue = character.RevisionData.Earth;
            }
            if (elementType == ElementType.Fire)
            {
                effectValue = character.RevisionData.Fire;
            }
            if (elementType == ElementType.Light)
            {
                effectValue = character.RevisionData.Light;
            }
            if (elementType == ElementType.Water)
            {
                effectValue = character.RevisionData.Water;
            }
            if (elementType == ElementType.Wind)
            {
                effectValue = character.RevisionData.Wind;
            }

            if (includeOppositeValue)
            {
                if (elementType == ElementType.Dark)
                {
                    effectValue -= targetChracter.RevisionData.DarkDef;
                }
                if (elementType == ElementType.Earth)
                {
                    effectValue -= targetChracter.RevisionData.EarthDef;
                }
                if (elementType == ElementType.Fire)
                {
                    effectValue -= targetChracter.RevisionData.FireDef;
                }
                if (elementType == ElementType.Light)
                {
                    effectValue -= targetChracter.RevisionData.LightDef;
                }
                if (elementType == ElementType.Water)
                {
                    effectValue -= targetChracter.RevisionData.WaterDef;
                }
                if (elementType == ElementType.Wind)
                {
                    effectValue -= targetChracter.RevisionData.WindDef;
                }
            }

            return effectValue;
        }

        /// <summary>
        /// Yields at most two entries: the first of the target's tolerances whose DamageType
        /// matches, then the first whose ElementType matches. Non types are skipped, so with both
        /// Non nothing is yielded.
        /// </summary>
        private IEnumerable<TolerantData> GetTolerants(ElementType elementType, DamageType damageType, Character targetCharacter)
        {
            if(damageType != DamageType.Non)
            {
                var damageTypeTolerant = targetCharacter.RevisionData.TolerantDatas.Where(p=>p.DamageType == damageType).FirstOrDefault();
                if(damageTypeTolerant != null)
                {
                    yield return damageTypeTolerant;
                }
            }

            if (elementType != ElementType.Non)
            {
                var elementTypeTolerant = targetCharacter.RevisionData.TolerantDatas.Where(p => p.ElementType == elementType).FirstOrDefault();
                if (elementTypeTolerant != null)
                {
                    yield return elementTypeTolerant;
                }
            }
        }

        /// <summary>
        /// GetValueString is told whether DependencyStatus is set. With a ValueModifier, the
        /// modifier combines the status and value texts; otherwise they are simply concatenated.
        /// </summary>
        protected string GetValueAndStatusText()
        {
            var status = GetStatusText();
            var value = GetValueString(EffectData.DependencyStatus != Enums.Statuses.Non);

            if(ValueModifier != null)
            {
                return ValueModifier.ToString(status, value);
            }

            return status + value;
        }

        /// <summary>
        /// Mirror of SetEffect, with the same exclusions, so the tag written here is what SetEffect
        /// reads back; base.DataReflect runs in every case.
        /// </summary>
        public override void DataReflect()
        {
            if (!(this is ReduceDamageEffect) && !(this is DamageEffectBase))
            {
                var data = new ElementValueData
                {
                    DamageType = DamageType,
                    ElementType = ElementType,
                    ValueModifier = ValueModifier
                };

                EffectData.SetTagObject(data);
            }

            base.DataReflect();
        }

        /// <summary>
        /// Element-based value effects always allow the will dice.
        /// </summary>
        public override bool IsEnabledWillDice()
        {
            return true;
        }
        #endregion
    }
}
