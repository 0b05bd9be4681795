/*
 * Recovery effects for HP, SP, AP and Will share a base class that builds display text from each
 * subclass's GetText word. Each Run fixes ActualValue through GetEffectValue and sets ActualType
 * to the matching EffectType. The matching consumer later subtracts that value from the target's
 * damage counter. IsEffectable returns true when no target is given, and otherwise only when the
 * target has something to recover. AP and Will recovery return false from IsEnabledWillDice.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using System;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 回復用の処理を基底クラスとしたもの
    /// </summary>
    public abstract class RecoverEffectBase : ElementalValueEffectBase
    {
        /// <summary>
        /// The recovery word, used both in ToString and GetChainedText.
        /// </summary>
        protected abstract String GetText();

        public override string ToString(bool isContinue)
        {
            var val = GetValueAndStatusText();
            var connector = "する。";
            if (isContinue) connector = "し、";

            // With value text V and element text E, HP recovery reads "V回復Eする。"; with isContinue
            // it ends in "し、" instead.
            return string.Format("{0}{1}{2}{3}", val, GetText(), GetElementText(), connector);
        }

        public override string GetChainedText()
        {
            // e.g. "SPを回復した場合、" for SP recovery.
            return GetText() + "した場合、";
        }
    }

    /// <summary>
    /// HP回復
    /// </summary>
    [Header("回復")]
    [Description("対象のHPを回復させます。")]
    public class RecoverEffect : RecoverEffectBase
    {
        public override void Run(IActionData currentData, IActionData action = null)
        {
            //効果値および属性値を確定させます
            //実効値を代入します
            this.EffectData.ActualValue = GetEffectValue(currentData, action, false);
            // ActualType records which kind of recovery this was, alongside the value.
            this.EffectData.ActualType = EffectType.Recover;
        }

        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            if (target == null) return true;
            // DamageHP 0 means the target has no HP damage, so there is nothing to recover.
            return target.DamageHP != 0;
        }

        protected override String GetText()
        {
            return "回復";
        }
    }


    /// <summary>
    /// SP回復
    /// </summary>
    [Header("SP回復")]
    [Description("対象のSPを回復させます。")]
    public class RecoverSpEffect : RecoverEffectBase
    {
        public override void Run(IActionData currentData, IActionData action = null)
        {

            //効果値および属性値を確定させます
            //実効値を代入します
            this.EffectData.ActualValue = GetEffectValue(currentData, action, false);
            this.EffectData.ActualType = EffectType.RecoverSP;
        }

        protected override String GetText()
        {
            return "SPを回復";
        }

        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            if (target == null) return true;
            // Effectable only while the target has SP damage.
            return target.DamageSP != 0;
        }
    }

    /// <summary>
    /// AP回復
    /// </summary>
    [Header("AP回復")]
    [Description("対象のAPを回復させます。")]
    public class RecoverApEffect : RecoverEffectBase
    {
        public override void Run(IActionData currentData, IActionData action = null)
        {
            //効果値および属性値を確定させます
            //実効値を代入します
            this.EffectData.ActualValue = GetEffectValue(currentData, action, false);
            this.EffectData.ActualType = EffectType.RecoverAP;

        }

        protected override String GetText()
        {
            return "APを回復";
        }

        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            if (target == null) return true;
            // Effectable only while the target has AP damage.
            return target.DamageAP != 0;
        }

        public override bool IsEnabledWillDice()
        {
            // Returns false here, where HP and SP recovery keep the base class behaviour.
            return false;
        }
    }

    /// <summary>
    /// WP回復
    /// </summary>
    [Header("Will回復")]
    [Description("対象のWillを回復させます。")]
    public class RecoverWillEffect : RecoverEffectBase
    {
        public override void Run(IActionData currentData, IActionData action = null)
        {
            //効果値および属性値を確定させます
            //実効値を代入します
            this.EffectData.ActualValue = GetEffectValue(currentData, action, false);
            this.EffectData.ActualType = EffectType.RecoverWill;
        }

        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            if (target == null) return true;
            // Will is checked against RevisionData.Will rather than a damage counter; equal values
            // mean Will is full.
            return target.RemainWill != target.RevisionData.Will;
        }

        protected override String GetText()
        {
            return "Willを回復";
        }

        public override bool IsEnabledWillDice()
        {
            return false;
        }
    }
}
