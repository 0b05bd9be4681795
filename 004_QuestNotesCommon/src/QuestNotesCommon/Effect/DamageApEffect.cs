/*
 * Damages AP: it gives DamageEffectBase its label and EffectType.DamageAP, and turns the will dice
 * off.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect
{
    [Description("対象のAPにダメージを与えます。")]
    [Header("APダメージ")]
    public class DamageApEffect : DamageEffectBase
    {
        public override string GetText()
        {
            return "APダメージ";
        }

        public override Model.Effect.EffectType GetEffectType()
        {
            return Model.Effect.EffectType.DamageAP;
        }

        public override bool IsEnabledWillDice()
        {
            return false;
        }
    }
}
