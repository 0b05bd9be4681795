/*
 * Adds a damage-calculation-type filter on top of the damage type and element checks of its base
 * trigger.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Trigger.Effect
{
    [ConsumerType(typeof(DamageEffect))]
    public class DamageEffectTrigger : ElementalValueEffectTrigger
    {
	    [Header("種類")]
	    [Description("ダメージ計算方式を設定します。")]
	    public DamageEffectType? DamageEffectType
	    {
		    get;
		    set;
	    }

        public override bool IsTrigger(ElementalValueEffectBase effect)
        {
            var d = effect as DamageEffectBase;

            // Effects that are not damage effects skip this filter and are judged only by the base
            // checks; a null filter accepts any calculation type.
            if (d != null)
            {
                if (this.DamageEffectType != null)
                {
                    if (d.DamageEffectType != this.DamageEffectType.Value)
		            {
			            return false;
		            }
                }
            }

	        return base.IsTrigger(effect);
        }

        public override string ToString()
        {
            // The calculation type label is appended after the base text only when a filter is
            // set.
            var value =  base.ToString();

            if (this.DamageEffectType.HasValue)
            {
                value += LabelAttribute.GetText(this.DamageEffectType, null);
            }

            return value;
        }
    }
}
