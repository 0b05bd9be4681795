/*
 * Matches an elemental value effect against two optional filters, damage type and element. Each
 * unset filter accepts any value, and every filter that is set must match.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Trigger.Effect
{
    [ConsumerType(typeof(ElementalValueEffectBase))]
    public class ElementalValueEffectTrigger : EffectTriggerBase<ElementalValueEffectBase>
    {
	    [Description("ダメージの特性を設定します。")]
	    [Header("特性")]
	    public DamageType? DamageType
	    {
		    get;
		    set;
	    }
	    [Header("属性")]
		[Description("属性を設定します。")]
	    public ElementType? ElementType
	    {
		    get;
		    set;
	    }

	    public override bool IsTrigger(ElementalValueEffectBase effect)
	    {
			// Example: with DamageType set and ElementType null, any element is accepted as long
			// as the damage type is equal.
			if (this.DamageType != null)
			{
				if (effect.DamageType != this.DamageType.Value)
				{
					return false;
				}
			}

			if (this.ElementType != null)
			{
				if (effect.ElementType != this.ElementType.Value)
				{
					return false;
				}
			}
		    return true;
	    }


	    public override string ToString()
	    {
		    string str = "";
		    if (this.DamageType != null)
		    {
			    str += LabelAttribute.GetText(this.DamageType, null);
			    str += "タイプ";
		    }
			if (this.ElementType != null)
		    {
			    if (!string.IsNullOrEmpty(str))
			    {
				    str += "、かつ";
			    }
				str += LabelAttribute.GetText(this.ElementType, null);
				str += "属性";
		    }

			// With neither filter set, the result is just "の" rather than an empty string.
			if (string.IsNullOrEmpty(str))
			{
				str += "の";
			}
		    return str;
	    }
    }
}
