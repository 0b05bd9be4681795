/*
 * Removes a condition, chosen by type id, from a target. DataReflect stores the condition id as
 * the raw tag string, and SetEffect reads it back. Run sets ActualValue to 1 and the type to
 * ClearCondition only when the target currently has a condition of that type. The consumer then
 * checks IsEffected and deletes the condition by the tag. If a condition was removed, it refreshes
 * revisions, registers a status-change event, may make the target speak, and refreshes the board
 * view.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Effect
{
    [Description("対象の状態をもとに戻します。")]
    [Header("状態解除")]
    public class ClearConditionEffect : EffectBase
    {
        //================================================================================
        // プロパティ
        //================================================================================

        [Header("状態ID")]
        [Description("解除する状態のIDを設定します。")]
        public string ConditionId { get; set; }

        public override void DataReflect()
        {
            EffectData.Tag = ConditionId;
        }

        protected override void SetEffect()
        {
            this.ConditionId = EffectData.Tag;
        }

        //================================================================================
        // アクション関連
        //================================================================================
        public override void Run(IActionData currentData, IActionData action = null)
        {
            // When no matching condition exists, ActualValue and ActualType are left untouched.
            if (EffectData.TargetCharacter.Condition.Where(p => p.Type == ConditionId).Any())
            {
                EffectData.ActualValue = 1;
                EffectData.ActualType = EffectType.ClearCondition;
            }
        }

        public override bool IsEffectable(Model.Entity.Character own, Model.Entity.Character target, IActionData actionData, IActionData targetAction = null)
        {
            // With no concrete target yet, the effect is treated as applicable.
            if (target == null)
            {
                return true;
            }

            // Any condition whose Type equals ConditionId counts; several of the same type give
            // the same answer as one.
            return target.Condition.Where(p=> p.Type == ConditionId).Any();
        }
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string GetChainedText()
        {
            return "状態を解除した場合、";
        }

        public override string ToString(bool isContinue)
        {
            var endText = "する。";
            if (isContinue)
            {
                endText = "し、";
            }

            // Uses the raw tag rather than ConditionId. isContinue chooses between a
            // sentence-ending verb form and a joining one.
            return String.Format("状態[{0}]を解除{1}", EffectData.Tag, endText);
        }
    }
     

    //================================================================================
    // ClearConditionEffectConsumer
    //================================================================================
    [ConsumerType(typeof(ClearConditionEffect))]
    public class ClearConditionEffectConsumer : EffectConsumerBase<ClearConditionEffect>
    {
        public override Task<bool> ShowEffect(Model.Entity.Character actionOwner, Character targetCharacter)
        {
            if (Effect.EffectData.IsEffected())
            {
                // Deletion is keyed by the tag string. A null result means nothing was removed,
                // and none of the follow-up steps run.
                var condition = targetCharacter.DeleteCondition(Effect.EffectData.Tag);
                if (condition != null)
                {
                    // Hidden conditions are removed without a message but still go through the
                    // refreshes below.
                    if (condition.IsVisible)
                    {
                        var showText = String.Format("{0}は[{1}]でなくなった", targetCharacter.Name, condition.Name);
                        ShowEffectMessage(showText);
                    }

                    // Recomputes the revision values now that the condition is gone.
                    targetCharacter.RefreshRevision();
                    
                    UserDataManager.ActionManager.StatusChangeEventInvoker.Register(actionOwner.Id, targetCharacter.BoardObject);
                    
                    // The assisted phrase is spoken only when this effect counts as negative and a
                    // party member other than the target cleared it. IsNegative is not overridden
                    // in this class.
                    if (Effect.IsNegative && actionOwner.IsSamePartyWith(targetCharacter.Id) &&
                        actionOwner.Id != targetCharacter.Id)
                    {
                        targetCharacter.TalkPhrase(PhraseType.Assisted, false);
                    }

                    // Looks the board object up by id; a missing object skips the view refresh.
                    var boardObject = UserDataManager.Scene.GetBoardObject(targetCharacter.Id);
                    if (boardObject != null)
                    {
                        boardObject.View.Refresh(true);
                    }
                }
            }
            return null;
        }
    }


}
