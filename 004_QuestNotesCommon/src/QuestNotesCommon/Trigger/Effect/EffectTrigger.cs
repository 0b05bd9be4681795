/*
 * Defines the effect-trigger hierarchy: callers pass any effect to the non-generic method, and the
 * generic layer casts it and forwards only effects of its own type to the typed overload.
 */
using System.Xml.Serialization;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Trigger.Effect
{
	[Bridge.Reflectable(Inherits = true)]
	[XmlInclude(typeof(ElementalValueEffectTrigger))]
	[XmlInclude(typeof(DamageEffectTrigger))]
	public abstract class EffectTriggerBase
	{




        public abstract bool IsTrigger(EffectBase effect);
	}

	public abstract class EffectTriggerBase<T> : EffectTriggerBase where T : EffectBase
	{
		public abstract bool IsTrigger(T effect);

        public override bool IsTrigger(EffectBase effect)
        {
            var t = effect as T;
            // An effect of another type never triggers, so subclasses never receive a mismatched
            // type.
            if (t == null) return false;

            return this.IsTrigger(t);
        }
	}
}
