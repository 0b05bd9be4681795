/*
 * Gives a target a condition and shows the result. GetConditionEffect keeps a Condition in
 * EffectData's tag. When the condition has a round period, Run computes its expiration from the
 * effect's values, a dice roll and the board's current round. It stamps the attaching character
 * and invoker, then writes the condition back to the tag. GetConditionEffectConsumer reads that
 * stamped copy from the tag and adds it to the target. It also plays tutorials and phrases, grants
 * experience on a knockout, shows a message and refreshes the target's board view.
 */
using System;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;
using Bridge;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 状態を与える効果
    /// </summary>
    [Description("対象の状態を変化させます。")]
    [Header("状態変化")]
    public class GetConditionEffect
        : EffectBase
    {
        #region プロパティ

        [Header("状態")]
        [Description("取得する状態の内容を設定します。")]
        public Condition Condition
        {
            get;
            set;
        }
        #endregion
        #region メソッド

        /// <summary>
        /// Leaves Condition unchanged when the tag holds no Condition.
        /// </summary>
        protected override void SetEffect()
        {
            var data = EffectData.GetTagObject<Condition>();
            if (data != null)
            {
                Condition = data;
            }
        }

        /// <summary>
        /// Condition's own DataReflect runs first, so the tag receives its current state.
        /// </summary>
        public override void DataReflect()
        {
            Condition.DataReflect();
            EffectData.SetTagObject(Condition);
        }

        public override void Run(IActionData currentData, IActionData action = null)
        {
            EffectData.ActualValue = 1;
            EffectData.ActualType = Model.Effect.EffectType.GetCondition;

            // Without a round value, Run sets only the actual value and type: no expiration,
            // attacher or invoker is stamped, and the tag is not rewritten.
            if (Condition.ConditionPeriod.Round.HasValue)
            {
                // Example: ValueInt 2 and SupportValue 1 set RevisionRound to 3 before
                // GetActualRound reads the period. IsDiceHalf switches the dice roll to
                // HalfRoundUp.
                Condition.ConditionPeriod.RevisionRound = EffectData.ValueInt + EffectData.SupportValue;
                var modifierType = DiceModifierType.None;
                if (Condition.ConditionPeriod.IsDiceHalf)
                {
                    modifierType = DiceModifierType.HalfRoundUp;
                }
                int round = Condition.ConditionPeriod.GetActualRound() + DiceUtility.Roll(6, Condition.ConditionPeriod.RoundDice, modifierType);

                // A negative total from the roll is raised to 0, so the condition never expires
                // before the current round.
                if(round < 0)
                {
                    round = 0;
                }

                Condition.AttachedBy = currentData.CharacterId;
                // Expiration is an absolute round number. Example: board round 10 plus 3 rounds
                // gives 13.
                Condition.Expiration = UserDataManager.Character.Board.Round + round;

                // Nested effects inherit this effect's invoker, so effects the condition triggers
                // later are attributed to the same source.
                foreach (var effect in Condition.EffectList)
                {
                    effect.Invoker = EffectData.Invoker;
                }

                // RecurrenceChange applies the flag throughout the nested effect list, not only to
                // its top level.
                if (EffectData.IsDisableToObject)
                {
                    EffectUtility.RecurrenceChange(
                        Condition.EffectList,
                        (p) =>
                        {
                            p.IsDisableToObject = true;
                        }
                    );
                }
                // Rewrites the tag with the stamped condition, which the consumer deserializes.
                DataReflect();
            }
        }

        /// <summary>
        /// A null target is always allowed. Otherwise the effect is blocked when the target already
        /// has any condition of the same Type.
        /// </summary>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            if (target == null)
            {
                return true;
            }

            return !target.Condition.Any(
                    p => p.Type == Condition.Type
                );
        }

        /// <summary>
        /// Negative only when a condition is set and reports a negative part.
        /// </summary>
        public override bool IsNegative
        {
            get
            {
                return Condition != null && Condition.HasNegative();
            }
        }

        public override string ToString(bool isContinue)
        {
            if (Condition != null)
            {
                // Sets RevisionRound the same way Run does, so the displayed period matches the
                // one that will be applied.
                if (Condition.ConditionPeriod.Round.HasValue)
                {
                    Condition.ConditionPeriod.RevisionRound = EffectData.ValueInt + EffectData.SupportValue;
                }

                string joinText = "与える。";
                if (isContinue)
                {
                    joinText = "与え、";
                }

                return string.Format(
                    "状態[{0}]を{1}",
                    Condition,
                    joinText
                    );
            }
            else
            {
                return "";
            }
        }

        public override string GetChainedText()
        {
            return "状態を与えた場合、";
        }
        #endregion
    }

    [ConsumerType(typeof(GetConditionEffect))]
    public class GetConditionEffectConsumer : EffectConsumerBase<GetConditionEffect>
    {
        #region メソッド

        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            if (Effect.EffectData.IsEffected())
            {
                // The Assisted phrase plays only for a non-negative condition given to a different
                // member of the actor's party.
                if (!Effect.IsNegative && actionOwner.IsSamePartyWith(targetCharacter.Id) && actionOwner.Id != targetCharacter.Id)
                {
                    targetCharacter.TalkPhrase(PhraseType.Assisted, false);
                }

                // The condition is read from the tag rather than Effect.Condition, so it carries
                // the expiration and attacher stamped in Run.
                var condition = Effect.EffectData.Tag.Deserialize<Condition>();

                if (condition != null)
                {
                    // A target with 30 or fewer conditions accepts any new one. At 31 or more,
                    // only conditions for which IsImportant returns true are added.
                    if (targetCharacter.Condition.Count <= 30 || condition.IsImportant())
                    {
                        TalkPhrase(targetCharacter, condition);

                        // Experience is granted before the knockout condition is added to the
                        // target.
                        if (condition.Type == "knockout")
                        {
                            GiveExperience(actionOwner, targetCharacter);
                        }

                        targetCharacter.AddCondition(condition);

                        if (condition.IsVisible)
                        {
                            var text = string.Format(
                                "{0}は[{1}{2}]になった",
                                targetCharacter.Name,
                                condition.GetIconText(targetCharacter.Id),
                                condition.Name
                            );
                            ShowEffectMessage(text);
                        }
                        // Revision data is rebuilt after the add, and the board view is refreshed
                        // only when the target has a board object.
                        targetCharacter.RefreshRevision();
                        var obj = UserDataManager.Scene.GetBoardObject(targetCharacter.Id);
                        if (obj != null)
                        {
                            obj.View.ShowConditionIcon(condition);
                            obj.View.Refresh(true);
                        }
                    }
                }
                // Registered whenever the effect took place, even if the tag held no condition or
                // the cap rejected it.
                UserDataManager.ActionManager.StatusChangeEventInvoker.Register(actionOwner.Id, targetCharacter.BoardObject);
            }
            return null;
        }
        /// <summary>
        /// Requires all of the following: the target's level is at least the player's, the player
        /// is not in a quest, and the target is neither original nor a party member. The actor must
        /// also be in the player's party, or be the player. Experience is 1, a boss gives 5 plus a
        /// notice, and a rare target gives 10, which also overrides the boss value.
        /// </summary>
        private void GiveExperience(Model.Entity.Character actionOwner, Model.Entity.Character targetCharacter)
        {
            if (targetCharacter.CharacterBase.Level >= UserDataManager.Character.CharacterBase.Level
                && !UserDataManager.IsInQuest()
                && !targetCharacter.IsOriginal
                && !targetCharacter.IsPartyMember
                && UserDataManager.Character.GetPartyCharactersOrOwn().Find(actionOwner.Id) != null)
            {
                int exp = 1;
                if (targetCharacter.IsBoss)
                {
                    exp = 5;
                    string message =
                        "ボスを倒しました！" + Environment.NewLine + "(システムメニューからこのオープンボードの初期ボードやホームポイントに戻ることができます。)";
                    DependencyUtility.Current.ShowNotifyTaskAsync(message);
                }

                if (targetCharacter.IsRare)
                {
                    exp = 10;
                }
                CharacterUtility.IsLevelUp(exp);
            }
        }
        /// <summary>
        /// "injure" shows a tutorial and the Injured phrase, "coma" shows only a tutorial, and
        /// "knockout" shows a tutorial and the Knockedout phrase. Other types do nothing.
        /// </summary>
        private void TalkPhrase(Character targetCharacter, Condition condition)
        {
            if (condition.Type == "injure")
            {
                TutorialUtility.ShowTutorial(TutorialType.Injure);
                targetCharacter.TalkPhrase(PhraseType.Injured, false);
            }
            else if (condition.Type == "coma")
            {
                TutorialUtility.ShowTutorial(TutorialType.Coma);
            }
            else if (condition.Type == "knockout")
            {
                TutorialUtility.ShowTutorial(TutorialType.Knockout);
                targetCharacter.TalkPhrase(PhraseType.Knockedout, false);
            }
        }

        #endregion
    }
}
