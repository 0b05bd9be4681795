/*
 * Cancels effects that match an effect-type reaction trigger by setting their ActualValue to 0.
 * Used at run time with a target action, the matching effects in that action are zeroed at once.
 * Used without one, the deny effect is queued on the current action's DenyEffects list instead.
 * The trigger is stored in EffectData's tag object: DataReflect writes it there and SetEffect
 * reads it back.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Effect
{
    [Header("無効化")]
    [Description("効果を打ち消します。")]
    public class DenyEffect : EffectBase, IRevisionEffect
    {
        /// <summary>
        /// Deny can be edited for Reaction and Passive timings, instead of the base default of
        /// Reaction and Action.
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Reaction | EditableTimingType.Passive; }
        }

        [Header("エフェクト")]
        [Description("無効化させるエフェクトの種類を指定します。")]
        public EffectTypeReactionTrigger EffectTrigger { get; set; }

        /// <summary>
        /// Runs whenever EffectData is assigned. If the data holds no trigger tag, the trigger
        /// already set is kept.
        /// </summary>
        protected override void SetEffect()
        {
            var trigger = EffectData.GetTagObject<EffectTypeReactionTrigger>();
            if (trigger != null)
            {
                this.EffectTrigger = trigger;
            }
        }

        /// <summary>
        /// As a revision effect, it registers itself in the character's revision DenyEffects.
        /// </summary>
        public void SetRevision(Character character, RevisionData revisionData)
        {
            revisionData.DenyEffects.Add(this);
        }

        /// <summary>
        /// The trigger is written into the tag object before the base reflect, so the trigger is
        /// saved with the effect data.
        /// </summary>
        public override void DataReflect()
        {
            this.EffectData.SetTagObject(this.EffectTrigger);
            base.DataReflect();
        }

        /// <summary>
        /// A counter trigger inverts the match, so everything except the matched type is denied.
        /// With no trigger, nothing is denied.
        /// </summary>
        public bool IsDeny(EffectData effect)
        {
            if (EffectTrigger != null)
            {
                var isMatch = EffectTrigger.IsMatch(effect, this.EffectData.Invoker);
                if (EffectTrigger.IsCounterTrigger)
                {
                    return isMatch == false;
                }
                else
                {
                    return isMatch;
                }
            }
            return false;
        }

        public void Deny(IEnumerable<EffectData> effects)
        {
            // Each effect visited by RecurrenceChange that IsDeny accepts has its ActualValue set
            // to 0. The effect stays in place but does nothing.
            EffectUtility.RecurrenceChange(effects, item =>
                {
                    if (IsDeny(item))
                    {
                        item.ActualValue = 0;
                    }
                });
        }

        /// <summary>
        /// With a target action, the deny applies to that action immediately and returns. Without
        /// one, the deny is queued on the current ActionData, creating the list on first use.
        /// </summary>
        public override void Run(Model.Action.IActionData currentData, Model.Action.IActionData actionData = null)
        {
            if (actionData != null)
            {
                Deny(actionData.EffectList);
                return;
            }

            var action = currentData as ActionData;
            if (action.DenyEffects == null)
            {
                action.DenyEffects = new List<DenyEffect>();
            }
            action.DenyEffects.Add(this);            
        }

        /// <summary>
        /// The trigger text is cut just before "を含". Then "以外を" (counter trigger) or "を" is
        /// appended, followed by "無効化" and the sentence ending. With no trigger, the method returns
        /// null.
        /// </summary>
        public override string ToString(bool isContinue)
        {
            if (EffectTrigger != null)
            {
                var trigger = EffectTrigger.ToString();
                var index = trigger.IndexOf("を含");
                trigger = trigger.Remove(index);

                if (EffectTrigger.IsCounterTrigger)
                {
                    trigger += "以外を";
                }
                else
                {
                    trigger += "を";
                }
                var insert = "する。";
                if (isContinue)
                {
                    insert = "し、";
                }
                return trigger + "無効化" + insert;      
            }
            return null;
        }

        public override string GetChainedText()
        {
            return "";
        }

        /// <summary>
        /// The effect can be used only when at least one effect in the target action would be
        /// denied.
        /// </summary>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            return targetAction.EffectList.Any(p => this.IsDeny(p));
        }
    }
}
