/*
 * Damages Will on top of DamageEffectBase. It gives its label and EffectType.DamageWill and
 * disables the will dice, just as AP damage does.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect
{
    [Header("Willダメージ")]
    [Description("対象のWillにダメージを与えます。")]
    public class DamageWillEffect : DamageEffectBase
    {
        public override string GetText()
        {
            return "Willダメージ";
        }

        public override Model.Effect.EffectType GetEffectType()
        {
            return Model.Effect.EffectType.DamageWill;
        }

        public override bool IsEnabledWillDice()
        {
            return false;
        }
    }
}
