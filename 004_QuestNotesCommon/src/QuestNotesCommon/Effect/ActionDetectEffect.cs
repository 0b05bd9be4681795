/*
 * Detects when a character performs an action, with an optional target filter and an optional
 * trigger condition, and acts as a passive effect. ActionDetectEffect holds the Target and
 * Trigger. DataReflect packs them into an ActionDetectData stored as the effect data's tag object,
 * and SetEffect unpacks them, so these two methods must stay in step. IsMatch builds a fresh
 * ActionDetectData from the current properties and delegates the check to it. Run produces
 * nothing, and effects chained after this one are reported as reactions.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Target;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using System;
using System.Linq;
using System.Text;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// Pairs a target filter with a trigger condition; either may be null, and a null part places
    /// no restriction on the match.
    /// </summary>
    public class ActionDetectData
    {
        public TargetBase Target { get; set; }

        public TriggerBase Trigger { get; set; }

        /// <summary>
        /// Returns true only when the acting character of currentData passes the target filter and
        /// the trigger fires. With both Target and Trigger null it returns true.
        /// </summary>
        public bool IsMatch(Character character, IActionData currentData, IActionData actionData = null)
        {
            if (this.Target != null)
            {
                var targetContext = new TargetContext(character)
                {
                    ActionData = currentData,
                    TargetActionData = actionData
                };
                var targetResult = new TargetResult();
                // Starts from the scene's attending characters, with the arguments as given.
                // SetTargetCharacter then receives this result, and the list read back afterwards
                // decides the match.
                targetResult.TargetCharacterIds = UserDataManager.Scene.GetAttendCharacters(true, true).Select(p => p.Id).ToList();

                this.Target.SetTargetCharacter(targetResult, targetContext);
                

                // The match depends on the acting character, not on the action's targets. For
                // example, if the list holds ids 3 and 5 and currentData.CharacterId is 4,
                // detection fails.
                if (!targetResult.TargetCharacterIds.Contains(currentData.CharacterId))
                {
                    return false;   
                } 
            }

            if (this.Trigger != null)
            {
                // The trigger sees currentData both as the action and as the target action, so the
                // optional actionData argument reaches only the target filter.
                var triggerContext = new TriggerContext(character)
                {
                    ActionData = currentData,
                    TargetActionData = currentData
                };
                if (!Trigger.IsTriggered(triggerContext))
                {
                    return false;   
                }  
            } 
            return true;
        } 
    }

    [Header("アクション検知")]
    [Description("アクションが行われた時に効果を与えます。")]
    public class ActionDetectEffect : EffectBase
    {
        //================================================================================
        // プロパティ
        //================================================================================

        [Description("対象とするターゲットを設定します。")]
        [Header("ターゲット")]
        public TargetBase Target { get; set; }

        [Description("条件とするトリガーを設定します。")]
        [Header("トリガー")]
        public TriggerBase Trigger { get; set; }


        //================================================================================
        // エフェクト設定
        //================================================================================
        public override void DataReflect()
        {
            // Writes the editor properties into the tag so that SetEffect can restore them later.
            var actionDetectData = new ActionDetectData();
            actionDetectData.Target = this.Target;
            actionDetectData.Trigger = this.Trigger;
            EffectData.SetTagObject<ActionDetectData>(actionDetectData);
        }

        protected override void SetEffect()
        {
            var actionDetectData = EffectData.GetTagObject<ActionDetectData>(); 
            // When the tag holds no ActionDetectData, the current Target and Trigger are left
            // unchanged.
            if (actionDetectData != null)
            {
                this.Target = actionDetectData.Target;
                this.Trigger = actionDetectData.Trigger;
            }
        }
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string ToString(bool isContinue)
        { 
            // Builds the target's text, or a fallback for any character, followed by a particle.
            // It then adds the trigger's text with its conditional word stripped and a closing
            // phrase. isContinue is not used.
            var text = new StringBuilder();
            if (this.Target != null)
            {
                text.Append(this.Target.ToString());
                text.Append("が");
            }
            else
            {
                text.Append("いずれかのキャラクターが");
            }

            if (this.Trigger != null)
            {
                text.Append(this.Trigger.ToString().Replace("場合", ""));
            }

            text.Append("行動をした時、");

            return text.ToString();
        }


        /// <summary>
        /// Sets no effect data; detection is done through IsMatch instead.
        /// </summary>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            
        }
        /// <summary>
        /// 効果を試行できるかどうかを取得します。
        /// </summary>
        /// <returns>効果を試行できる場合はtrue、そうでない場合はfalseを返します。</returns>
        /// <param name="character">効果を試行したいキャラクター</param>
        /// <param name="currentData">検知するアクションの内容。</param>
        /// <param name="actionData">行われるアクションの内容。</param>
        public bool IsMatch(Character character, IActionData currentData, IActionData actionData = null)
        {
            // Uses a fresh ActionDetectData so the check reflects the current properties even if
            // DataReflect has not run.
            var detect = new ActionDetectData();
            detect.Target = this.Target;
            detect.Trigger = this.Trigger;
            return detect.IsMatch(character, currentData, actionData);
        }


        public override Enums.EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Passive;
            }
        }

         
        public override Enums.EditableTimingType GetChainedEditableTimingType(Enums.EditableTimingType current)
        {
            // Effects chained after a detection are Reaction whatever the current timing is.
            return EditableTimingType.Reaction;
        }
    }


}
