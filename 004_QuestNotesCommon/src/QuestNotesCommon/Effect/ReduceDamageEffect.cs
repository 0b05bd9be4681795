/*
 * Reaction effect that lowers the damage of an incoming action. Its settings (ReduceType,
 * DamageType, ElementType, ValueModifier) are stored as a ReduceDamageData tag object by
 * DataReflect and read back by SetEffect. Run fixes the reduction amount only when the current
 * action hit. IsEffectable checks that the target is among those targeted and that the action
 * holds a damage effect of a matching type. Apply subtracts the amount from each matching damage
 * effect for the same target, clamping at zero. If nothing matched, it zeroes its own value and
 * sets HitResult to None, so the consumer shows nothing.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Linq;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// Tag payload that adds ReduceType to the element and value fields.
    /// </summary>
    public class ReduceDamageData : ElementValueData
    {
        public ReduceDamageType ReduceType { get; set; }
    }
    /// <summary>
    /// ダメージ軽減
    /// </summary>
    [Header("ダメージ軽減")]
    [Description("ダメージを軽減させます。")]
    public class ReduceDamageEffect : ElementalValueEffectBase, IReactionEffect
    {
        protected override void SetEffect()
        {
            // With no tag object, the current settings stay; the tag is read before base.SetEffect
            // runs.
            var prm = this.EffectData.GetTagObject<ReduceDamageData>();
            if (prm != null)
            {
                this.ReduceType = prm.ReduceType;
                this.DamageType = prm.DamageType;
                this.ElementType = prm.ElementType;
                this.ValueModifier = prm.ValueModifier;
            }
            base.SetEffect();
        }

        /// <summary>
        /// EffectDataに反映します。
        /// </summary>
        public override void DataReflect()
        {

            // A new payload is built on each call from the current property values.
            var prm = new ReduceDamageData()
            {
                DamageType = DamageType,
                ElementType = ElementType,
                ReduceType = ReduceType,
                ValueModifier = this.ValueModifier
            };
            this.EffectData.SetTagObject<ReduceDamageData>(prm);
            base.DataReflect();
        }

        /// <summary>
        /// On a miss, ActualValue is left unchanged.
        /// </summary>
        public override void Run(IActionData currentData, IActionData action = null)
        {
            //命中判定の結果がヒットならだめ
            if (currentData.HitResult.IsHit())
            {
                //ダメージ分は減少させます
                this.EffectData.ActualValue = GetEffectValue(currentData, action, false);
            }
        }

        private bool IsMatchType(EffectData item)
        {
            // None matches every damage effect.
            if (ReduceType == ReduceDamageType.None) return true;

            // Atk matches only Physics damage and Matk only Magic damage; any other pairing is
            // false. Both shown callers check that the item is a damage effect before calling
            // this.
            var e = item.GetEffect() as DamageEffect;
            return (e.DamageEffectType == DamageEffectType.Physics && ReduceType == ReduceDamageType.Atk) || (e.DamageEffectType == DamageEffectType.Magic && ReduceType == ReduceDamageType.Matk);
        }

        /// <summary>
        /// ダメージの種類を指します
        /// </summary>
        [Header("ダメージタイプ")]
        [Description("ダメージの種類を指定します。")]
        public ReduceDamageType ReduceType { get; set; }

        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Reaction; }
        }


        /// <summary>
        /// 表示用の文字列を返します。
        /// isContinue : 次の処理が自分以外である事を示す。
        /// </summary>
        /// <returns></returns>
        public override string ToString(bool isContinue)
        {
            var val = GetValueAndStatusText();
            var connector = "する。";
            if (isContinue) connector = "し、";
            // With type text T and value text V, this reads "TダメージをV軽減する。"; with type None the
            // type text is omitted.
            if (ReduceType != ReduceDamageType.None)
            {
                var typeText = ReduceType.GetText();
                return string.Format("{0}ダメージを{1}軽減{2}", typeText, val, connector);
            }

            return string.Format("ダメージを{0}軽減{1}", val, connector);
        }

        /// <summary>
        /// 連鎖可能対象を指し示す文章を返します。
        /// </summary>
        /// <returns></returns>
        public override string GetChainedText()
        {
            return "ダメージ軽減した場合、";
        }

        /// <summary>
        /// When a target is given, it must be among the action's targeted IDs; with a null target
        /// that check is skipped.
        /// </summary>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            if (target != null)
            {
                //ターゲットでなければ、判定すらしない
                if (!targetAction.GetTargetedCharacterId(null).Contains(target.Id)) return false;
            }
            // True if any effect RecurrenceCheck visits is a damage effect matching ReduceType.
            return targetAction.EffectList.RecurrenceCheck((item) => ((item.ClientEffectType == EffectType.Damage) && IsMatchType(item)));
        }

        public bool Apply(IActionData currentData, IActionData actionData)
        {
            var isChanged = false;
            actionData.EffectList.RecurrenceChange((item) =>
            {
                //IDがあっていて、ダメージの属性、及びダメージケースが一致している物
                if ((item.ClientEffectType == EffectType.Damage && item.TargetCharacterId == this.EffectData.TargetCharacterId) && IsMatchType(item))
                {
                    // For example, damage 12 reduced by 5 leaves 7, and damage 3 reduced by 5 is
                    // clamped to 0.
                    item.ActualValue -= this.EffectData.ActualValue;
                    if (item.ActualValue < 0) item.ActualValue = 0;

                    isChanged = true;
                }
            });

            // Resetting HitResult to None is what ReduceDamageEffectConsumer checks to suppress
            // its message.
            if (!isChanged)
            {
                this.EffectData.ActualValue = 0;
                this.EffectData.HitResult = HitResult.None;
            }

            // Returns false whether or not any damage was changed.
            return false;
        }
    }

}
