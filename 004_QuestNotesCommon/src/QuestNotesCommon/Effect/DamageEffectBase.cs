/*
 * Holds the shared logic for damage effects, whose subclasses supply only a label and an
 * EffectType. DataReflect saves the damage kind, damage type, element and modifier into the tag as
 * a DamageData, and SetEffect restores them. SetEffect also accepts a plain ElementValueData, in
 * which case the damage kind is derived from the dependency status. Run computes the value through
 * GetEffectValue, where the OnBeforeModififyValue hook subtracts the target's defence bonus for
 * physical or magical damage.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// Adds the physical or magical kind to the element value data so it is carried in the tag.
    /// </summary>
    public class DamageData : ElementValueData
    {
        public DamageEffectType DamageEffectType { get; set; }
    }
    
    public abstract class DamageEffectBase : ElementalValueEffectBase
    {
        public abstract string GetText();

        public abstract EffectType GetEffectType();

        //================================================================================
        // プロパティ
        //================================================================================
        
        [Header("ダメージタイプ")]
        [Description("ダメージの種類を指定します。")]
        public DamageEffectType DamageEffectType { get; set; }

        //================================================================================
        // エフェクト設定
        //================================================================================
        protected override void SetEffect()
        {
            // Base runs first, so the values assigned below override anything base.SetEffect set
            // on the same properties.
            base.SetEffect();
            var damageData = EffectData.GetTagObject<DamageData>();
            if (damageData != null)
            {
                this.DamageEffectType = damageData.DamageEffectType;
                this.DamageType = damageData.DamageType;
                this.ElementType = damageData.ElementType;
                this.ValueModifier = damageData.ValueModifier;
            }
            else
            {
                // Handles a tag without DamageData. Element values are restored if present, and
                // the damage kind is derived from the dependency status whether or not that read
                // succeeded.
                var valueData = EffectData.GetTagObject<ElementValueData>();
                if (valueData != null)
                {
                    this.DamageType = valueData.DamageType;
                    this.ElementType = valueData.ElementType;
                    this.ValueModifier = valueData.ValueModifier;
                }
                // Atk gives Physics and Matk gives Magic. Any other status leaves DamageEffectType
                // unchanged.
                if (base.DependencyStatus == Statuses.Atk)
                {
                    DamageEffectType = DamageEffectType.Physics;
                }
                else if (base.DependencyStatus == Statuses.Matk)
                {
                    DamageEffectType = DamageEffectType.Magic;
                }
            }
        }

        public override void DataReflect()
        {
            var damageData = new DamageData()
            {
                DamageType = this.DamageType,
                ElementType = this.ElementType,
                DamageEffectType = this.DamageEffectType,
                ValueModifier = this.ValueModifier
            };
            EffectData.SetTagObject<DamageData>(damageData);

            // Base reflect runs after the DamageData has been written to the tag.
            base.DataReflect();
        }
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string ToString(bool isContinue)
        {
            // Produces the value and status text, the subclass label, the element text, and a
            // sentence-ending or joining verb form chosen by isContinue.
            var valueText = GetValueAndStatusText(); 

            var endText = "える。"; 
            if (isContinue)
            {
                endText = "え、";
            }

            return String.Format("{0} {1}{2}を与{3}", valueText, GetText(), GetElementText(), endText);
        }
        //================================================================================
        // 影響値計算
        //================================================================================
        protected override int OnBeforeModififyValue(bool includeOppositeValue, int value, Character targetCharacter)
        {
            // None skips the reduction. Physics subtracts the Def bonus and every other kind
            // subtracts the Mdef bonus. For example, a value of 10 against a Def bonus of 3
            // returns 7; nothing here prevents a negative result. includeOppositeValue is not
            // used.
            if (DamageEffectType != DamageEffectType.None)
            {
                var status = Statuses.Mdef;
                if (DamageEffectType == DamageEffectType.Physics)
                {
                    status = Statuses.Def;
                }
                value -= targetCharacter.GetStatusBonusValue(status);
            }
            return value;
        }
        //================================================================================
        // アクション関連
        //================================================================================
        public override void Run(IActionData currentData, IActionData action = null )
        {
            // Stores the computed damage and the subclass's effect type for later consumption.
            EffectData.ActualValue = GetEffectValue(currentData, action, true);
            EffectData.ActualType = GetEffectType();
        }

        public override string GetChainedText()
        {
            return GetText() + "を与えた場合、";
        }

        /// <summary>
        /// Every damage effect counts as negative.
        /// </summary>
        public override bool IsNegative { get { return true; } }
    }
}
