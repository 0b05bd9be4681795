/*
 * Reaction effect that makes an action fail once it has hit. Run sets this effect's ActualValue to
 * 1 only when the current action's hit result counts as a hit and this effect targets the reacting
 * action's character. Apply marks the action as Interrupt and zeroes every effect RecurrenceChange
 * visits in its effect list. IsNegative is true.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
namespace QuestNotesCommon.Effect
{/// <summary>
    /// 失敗
    /// </summary>
    [Header("失敗")]
    [Description("アクションを失敗させます。")]
    public class InterruptEffect : EffectBase, IReactionEffect
    {
        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Reaction; }
        }

        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            //命中判定の結果がヒットならだめ
            if (currentData.HitResult.IsHit() && this.EffectData.TargetCharacterId == actionData.CharacterId)
            {
                this.EffectData.ActualValue = 1;
            }
        }

        /// <summary>
        /// 表示用の文字列を返します。
        /// isContinue : 次の処理が自分以外である事を示す。
        /// </summary>
        /// <returns></returns>
        public override string ToString(bool isContinue)
        {
            // "る。" ends the sentence; with isContinue the "、" lets the next effect's text follow,
            // giving e.g. "行動を失敗させ、".
            var connector = "る。";
            if (isContinue) connector = "、";
            return string.Format("行動を失敗させ{0}", connector);

        }

        /// <summary>
        /// 連鎖可能対象を指し示す文章を返します。
        /// </summary>
        /// <returns></returns>
        public override string GetChainedText()
        {
            return "";
        }


        public override bool IsNegative
        {
            get
            {
                return true;
            }
        }

        public bool Apply(IActionData currentData, IActionData action)
        {
            action.HitResult = HitResult.Interrupt;
            // Each effect visited gets value 0 and HitResult Interrupt, so none of the interrupted
            // action's effects carries a value onward.
            action.EffectList.RecurrenceChange((p) =>
            {
                p.ActualValue = 0;
                p.HitResult = HitResult.Interrupt;
            });
            // Returns false in every case, as ReduceDamageEffect.Apply does.
            return false;
        }

        /// <summary>
        /// 連鎖可能タイミングを取得します。
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }
    }
}
