/*
 * A target filter that keeps only the candidate characters for which a configured trigger fires.
 * Each candidate is evaluated as the subject, together with the actor and the action,
 * target-action, effect and invoker data from the targeting context. The class also builds display
 * text from the trigger's own text, and reports single selection for character-id triggers and for
 * leader-type side triggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;

namespace QuestNotesCommon.Target
{
    /// <summary>
    /// キャラクター条件
    /// </summary>
    [Header("キャラクター条件")]
    [Description("キャラクターを条件で判定し対象を絞ります。")]
    public class TriggerTarget : TargetBase
    {
        /// <summary>
        /// トリガー
        /// </summary>
        [Header("トリガー")]
        [Description("判定するためのトリガーを設定します。")]
        public TriggerBase Trigger { get; set; }

        /// <summary>
        /// ターゲットとなるキャラクターを設定する
        /// </summary>
        /// <param name="targetResult">ターゲット対象</param>
        /// <param name="context">ターゲット処理に利用するデータ</param>
        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            // Without a trigger the candidate list is left unchanged.
            if(Trigger != null)
            {
                // The trigger receives this target's Revision before it is evaluated.
                Trigger.ApplyRevision(Revision);
                // Each id is looked up in the character container and filtered through
                // WithoutNull. The Ids of the characters that pass the trigger become the new
                // list, in their original order.
                List<string> list = targetResult.TargetCharacterIds.Select(p => DataContainerManager.CharacterContainer.Get(p)).WithoutNull().Where(p =>
                {
                    return Trigger.IsTriggered(new TriggerContext(p, context.Actor)
                    {
                        TargetActionData = context.TargetActionData,
                        ActionData = context.ActionData,
                        EffectData = context.EffectData,
                        Invoker = context.Invoker
                    });

                }).Select(p => p.Id).ToList();
                targetResult.TargetCharacterIds = list;
            }
        }

        /// <summary>
        /// 文字列に変換する
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (this.Trigger != null)
            { 
                Trigger.ApplyRevision(Revision);
                // "の場合" is removed before "場合", so "の" is not left dangling. The Or connector
                // label becomes "と", turning "A or B case" wording into a plain list of
                // conditions.
                return this.Trigger.ToString().Replace("の場合","").Replace("場合","").Replace(LabelAttribute.GetText(MultiTriggerType.Or, "connection"), "と");
            }
            // With no trigger there is no text, and the method returns null.
            return null;
        }

        /// <summary>
        /// 単体選択のトリガか
        /// </summary>
        /// <returns></returns>
        private bool IsSingleSelectionTrigger()
        {
            if (Trigger == null)
            {
                return false;
            }
            // A character-id trigger always selects a single character.
            if (Trigger is CharacterIdTrigger)
            {
                return true;
            }
            if (Trigger is SideTrigger)
            {
                SideTrigger st = Trigger as SideTrigger;
                // Among side triggers, only the Leader and PlayerLeader types count as single
                // selection.
                if (st.Type == SideType.Leader || st.Type == SideType.PlayerLeader)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 単体選択かどうかを取得する。
        /// </summary>
        public override bool IsSingleSelection
        {
            get
            {
                return IsSingleSelectionTrigger();
            }
        }
    }
}
