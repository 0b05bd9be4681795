/*
 * Damages SP: the base class does the work, while this class gives the label and
 * EffectType.DamageSP and keeps the default will dice setting.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect
{
    [Description("対象のSPにダメージを与えます。")]
    [Header("SPダメージ")]
    public class DamageSpEffect : DamageEffectBase
    {
        public override string GetText()
        {
            return "SPダメージ";
        }

        public override Model.Effect.EffectType GetEffectType()
        {
            return Model.Effect.EffectType.DamageSP;
        }
    }
}
