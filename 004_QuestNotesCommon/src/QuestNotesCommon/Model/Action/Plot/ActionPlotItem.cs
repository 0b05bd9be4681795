/*
 * Holds a character's planned actions; GetTopAction returns the action at a given step so that
 * callers can walk the plan in order.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model.Action.Plot
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// アクションの計画をするプロクです。
    /// アクションリストからアクションを走らせます。
    /// </summary>
    public class ActionPlotItem:ActionPlotItemBase<ActionData>
    {
        /// <summary>
        /// 指定したキャラクターのアクションプロットを作成します。
        /// </summary>
        /// <param name="character">現在のキャラクター</param>
        public ActionPlotItem(Character character)
            : base(character)
        {
            // This runs after the base constructor, so in the reaction phase the action plan is
            // always empty and the item counts as planned.
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Reaction)
            {
                //反応フェーズ時は念のためアクションを付与しない。
                ActionDatas = new List<ActionData>();
            }
        }

        /// <summary>
        /// 指定したインターバルから実行アクションを行います。
        /// </summary>
        /// <param name="step">インターバル（行動ステップ）。executeした後にinterval + 1して登録します。</param>
        /// <returns>先頭アクション</returns>
        /// <remarks>継承済み採用</remarks>
        public ActionData GetTopAction(int step)
        {
            // A null list (no plan yet) and a step past the end both return null, which
            // DelayOrder.HasNext treats as the end of this character's actions. Example: with two
            // actions, steps 0 and 1 return them and step 2 returns null.
            if (ActionDatas != null)
            { 
                //ActionDataがnullの場合、行動終了時、ログアウト以外のActionsLogoutや複合アクション後などのActionDataをnullにしてAIで再度計算させる際に使用する
                if (ActionDatas.Count > step)
                {
                    //アクティブな行為を取り出します。   
                    return ActionDatas[step];
                }
            }
            return null;
        }

        protected override void SetByCharacterStatus(Character character)
        {
            // A character under the action condition, with no AI items, or knocked out gets an
            // empty plan and is never waited on.
            if (character.HasCondition(ConditionType.Action)
                || character.CharacterBase.AIItems.Any() == false
                || character.IsKnockedOut())
            {
                ActionDatas = new List<ActionData>();
            }
        }
    }
}
