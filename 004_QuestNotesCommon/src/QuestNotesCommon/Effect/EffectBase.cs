/*
 * Defines the root of every effect and the consumers that display them. An effect holds
 * EffectData: assigning that data calls SetEffect so the subclass can read its fields out of it,
 * and DataReflect is the hook for writing them back. Show looks up the consumer registered for the
 * effect's runtime type, gives it the action data, and runs ShowEffect. The typed consumer
 * receives the effect through SetData and writes log lines with the action's indent and the
 * effect's icon.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Attribute;
using Bridge;
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Effect
{
    // Each concrete effect type is listed so XmlSerializer can read and write it where an
    // EffectBase is declared. A new subclass that is not listed here cannot be serialized through
    // the base type.
    [Reflectable(Inherits = true)]
    [XmlInclude(typeof(SupportEffect))]
    [XmlInclude(typeof(StatusEffect))]
    [XmlInclude(typeof(CountEffect))]
    [XmlInclude(typeof(CheckEffect))]
    [XmlInclude(typeof(KnockbackEffect))]
    [XmlInclude(typeof(HitchEffect))]
    [XmlInclude(typeof(MoveEffect))]
    [XmlInclude(typeof(TargetEffect))]
    [XmlInclude(typeof(EventEffect))]
    [XmlInclude(typeof(DiceEffect))]
    [XmlInclude(typeof(RecoverEffect))]
    [XmlInclude(typeof(GetConditionEffect))]
    [XmlInclude(typeof(ClearConditionEffect))]
    [XmlInclude(typeof(StatusConditionEffect))]
    [XmlInclude(typeof(ResistEffect))]
    [XmlInclude(typeof(StatusChangeTypeEffect))]
    [XmlInclude(typeof(TolerantStatusChangeTypeEffect))]
    [XmlInclude(typeof(MaterialEffect))]
    [XmlInclude(typeof(RecipeEffect))]
    [XmlInclude(typeof(TriggerEffect))]
    [XmlInclude(typeof(DamageEffect))]
    [XmlInclude(typeof(DamageApEffect))]
    [XmlInclude(typeof(DamageSpEffect))]
    [XmlInclude(typeof(DamageWillEffect))]
    [XmlInclude(typeof(DodgeEffect))]
    [XmlInclude(typeof(GetDropEffect))]
    [XmlInclude(typeof(DenyEffect))]
    [XmlInclude(typeof(ReduceDamageEffect))]
    [XmlInclude(typeof(RecoverApEffect))]
    [XmlInclude(typeof(RecoverSpEffect))]
    [XmlInclude(typeof(UseWillEffect))]
    [XmlInclude(typeof(RoundEffect))]
    [XmlInclude(typeof(GetSkillEffect))]
    [XmlInclude(typeof(RecoverWillEffect))]
    [XmlInclude(typeof(ReplaceEffect))]
    [XmlInclude(typeof(InterruptEffect))]
    [XmlInclude(typeof(ActionSupportEffect))]
    [XmlInclude(typeof(ChangeEffectEffect))]
    [XmlInclude(typeof(ActionDetectEffect))]
    public abstract class EffectBase : IEffect
    {
        // The image path comes from the runtime class name, so renaming an effect class changes
        // which image it uses.
        [XmlIgnore]
        public string Image
        {
            get
            {
                return DependencyUtility.Current.GetResourcePath("Image/Effect/" + GetType().Name + ".png");
            }
        }
        // Initialised with a new EffectData so that reads work before any data is assigned. This
        // initial value does not trigger SetEffect.
        private EffectData _effectData = new EffectData();

        public abstract string ToString(bool isContinue);

        // By default an effect can be edited for Reaction and Action timings. Subclasses such as
        // DenyEffect replace this set.
        [XmlIgnore]
        public virtual EditableTimingType EditableTimingType
        {
            get 
            {
                return EditableTimingType.Reaction | EditableTimingType.Action;
            }
        }

        public virtual EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return current;
        }

        [XmlIgnore]
        public string Name 
        {
            get
            {
                return HeaderAttribute.GetText(this);
            }
        }

        [XmlIgnore]
        public virtual bool IsNegative
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// エフェクトの適用が可能かを得ます。
        /// </summary>
        public virtual bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            return true;
        }

        // True when at least one chained effect, resolved through GetEffect, reports that it can
        // take effect. An empty chain gives false.
        protected bool IsChainedEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            return EffectData
                .ChainedEffect
                .Select(p=>p.GetEffect())
                .Any(p=>p.IsEffectable(own, target, actionData, targetAction));
        }  
    
        public abstract void Run(IActionData currentData, IActionData actionData = null);

      

        // Returns null when the effect does not depend on any status, so callers can drop the
        // status part of the text.
        public string GetStatusText()
        {
            if (this.EffectData.DependencyStatus != Statuses.None)
            {
                return LabelAttribute.GetText(this.EffectData.DependencyStatus, "revision");
            }
            return null;
        }

        public virtual string GetChainedText()
        {
            return "";
        }

        public override string ToString()
        {
            return ToString(false);
        }

        // Assigning the data runs SetEffect, so subclass fields are rebuilt from the new data each
        // time it is replaced.
        public EffectData EffectData
        {
            get
            {
                return _effectData;
            }
            set
            {
                _effectData = value;
                SetEffect();
            }
        }

        protected virtual void SetEffect()
        {

        }

        public virtual void DataReflect()
        {
            
        }

        // An effect type with no registered consumer finishes at once with true. ActionData is set
        // before ShowEffect because ShowEffectMessage reads the log indent from it.
        public Task<bool> Show(ActionDataBase actionData, Character actionOwner, Character targetCharacter)
        {
            var consumer = ConsumerContainer.Get<EffectConsumerBase, EffectBase>(this);
            if (consumer == null)
            {
                return TaskUtility.True;
            }
            consumer.ActionData = actionData;
            return consumer.ShowEffect(actionOwner, targetCharacter);
        }

        public string GetIconText()
        {
            return string.Format("[icon:effect:{0}]", this.GetType().Name);
        }


        public virtual string ToExpression(Character character)
        {
            return this.EffectData.ToExpression();
        }


        public virtual bool IsEnabledWillDice()
        {
            return false;
        }
    }

    /// <summary>
    /// The untyped base lets ConsumerContainer return any consumer. Its default ShowEffect returns
    /// null.
    /// </summary>
    public abstract class EffectConsumerBase : IConsumer
    {
        public abstract void SetData(object data);

        public ActionDataBase ActionData { get; set; }

        public virtual Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            return null;
        }
    }

    public abstract class EffectConsumerBase<T> : EffectConsumerBase where T : EffectBase
    {
        public T Effect { get; set; }
        /// <summary>
        /// SetData is sealed so every typed consumer gets its effect in the same way. Data that is
        /// not a T leaves Effect null.
        /// </summary>
        public override sealed void SetData(object data)
        {
            Effect = data as T;
        }

        protected void ShowEffectMessage(string text)
        {
            // A log line is the action's indent, then the effect's icon tag, then the text.
            var message = string.Format("{0}{1}{2}", ActionData.GetEffectLogIndent(), Effect.GetIconText(), text);
            UserDataManager.MainView.LogView.AddMessage(message);
        }
    }
}
