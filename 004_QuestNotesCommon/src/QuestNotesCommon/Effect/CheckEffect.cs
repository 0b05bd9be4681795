/*
 * Runs an opposed check. The effect rolls its own dice and compares them with a CheckResult built
 * for the target on an opposing status, then records Hit or Miss. SetEffect and DataReflect carry
 * OpponentStatus through EffectData.Tag as its enum name. Run replaces that tag with the
 * serialized CheckResult, which CheckEffectConsumer later deserializes to show a success or
 * failure line comparing both rolls. The tag therefore holds different contents before and after
 * Run, so the order DataReflect, Run, ShowEffect matters.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Effect
{
    [Header("効果判定")]
    [Description("効果判定を行います。")]
    public class CheckEffect : ValueEffectBase
    {
        //================================================================================
        // エフェクト設定
        //================================================================================
        protected override void SetEffect()
        {
            // Without a dependency status there is nothing to oppose, so the opponent is cleared
            // whatever the tag holds.
            if (EffectData.DependencyStatus == Statuses.None)
            {
                this.OpponentStatus = Statuses.None;
            }
            else
            {
                // Parses the stored enum name. When the parse yields None, the opposite of the
                // dependency status is used instead.
                var status = EffectData.Tag.ToEnum<Statuses>();
                if (status == Statuses.None)
                {
                    status = EffectData.DependencyStatus.GetOppositeStatus();
                }

                this.OpponentStatus = status;
            }
            base.SetEffect();
        }

        public override void DataReflect()
        {
            // Stored as the enum name so SetEffect can parse it back; base.DataReflect runs after
            // this tag is written.
            EffectData.Tag = this.OpponentStatus.ToString();
            
            base.DataReflect();
        }

        //================================================================================
        // プロパティ
        //================================================================================
        [Header("対抗ステータス")]
        [Description("対抗判定に利用するステータスを選択します。")]
        public Statuses OpponentStatus { get; set; }

        public Command.Check.CheckResult CheckResultTarget
        {
            get
            {
                // Reads the tag as a serialized CheckResult, which matches the tag's contents only
                // after Run has stored one.
                return EffectData.Tag.Deserialize<Command.Check.CheckResult>();
            }
        }

        #region アクション実行
        //================================================================================
        // アクション関連
        //================================================================================
        public override void Run(Model.Action.IActionData currentData, Model.Action.IActionData actionData = null)
        {
            // Builds the opposing side from the action's target character and OpponentStatus.
            var checkResult = Command.Check.CheckResult.Create(currentData.TargetCharacterId, OpponentStatus);
            // Stores the effect's own roll before the value is computed and compared.
            EffectData.HitDices = DiceUtility.Rolls(6, 3);
            EffectData.ActualValue = GetEffectValue(currentData, actionData, false);

            EffectData.SetTagObject<Command.Check.CheckResult>(checkResult);

            // IsWin compares the effect's dice data with the opposing CheckResult. Any result
            // other than a win records Miss.
            if (Interface.DiceExtend.IsWin(EffectData, checkResult))
            {
                EffectData.HitResult = Model.Action.HitResult.Hit;
            }
            else
            {
                EffectData.HitResult = Model.Action.HitResult.Miss;
            }
        }
        public override Enums.EditableTimingType EditableTimingType
        {
            get
            {
                // Usable both as an action and as a reaction, because the two flags are combined.
                return EditableTimingType.Reaction | EditableTimingType.Action; 
            }
        }

        public override bool IsEffectable(Model.Entity.Character own, Model.Entity.Character target, Model.Action.IActionData actionData, Model.Action.IActionData targetAction = null)
        {
            // Whether the effect applies is decided by the chained check rather than by a rule of
            // its own.
            return this.IsChainedEffectable(own, target, actionData, targetAction);
        }
        #endregion
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string ToString(bool isContinue)
        {
            // The status phrase naming both statuses is built only when a dependency status
            // exists; otherwise it stays empty.
            var checkStatusText = "";
            if (DependencyStatus != Statuses.None)
            {
                var dependencyStatusText = DependencyStatus.GetText("revision");
                var opponentStatusText = OpponentStatus.GetText("revision");
                checkStatusText = string.Format("{0}と対象の{1}で", dependencyStatusText, opponentStatusText);
            }

            var valueText = this.GetValueString(true);
            // With no modifier text, the sentence is just the check phrase. Otherwise the modifier
            // text comes first.
            if (String.IsNullOrEmpty(valueText))
            {
                return String.Format("{0}判定し、", checkStatusText);
            }

            return String.Format("{0}修正し、{1}判定し", valueText, checkStatusText);
        }
    } 

    [ConsumerType(typeof(CheckEffect))]
    public class CheckEffectConsumer : EffectConsumerBase<CheckEffect>
    {
        public override Task<bool> ShowEffect(Model.Entity.Character actionOwner, Model.Entity.Character targetCharacter)
        {
            // Nothing is shown when the effect text is hidden, and null is returned on every path.
            if (Effect.EffectData.IsVisibleEffectText)
            {
                var checkResult = Effect.EffectData.Tag.Deserialize<Command.Check.CheckResult>();
                if (checkResult != null)
                {
                    var format = "";
                    // None is grouped with Miss, so an effect whose result was never set reads as
                    // a failure.
                    if (Effect.EffectData.HitResult == Model.Action.HitResult.None ||
                        Effect.EffectData.HitResult == Model.Action.HitResult.Miss)
                    {
                        format = "{0}{1} <= {2}{3} {4}効果判定失敗・・・";
                    }
                    else
                    {
                        format = "{0}{1} > {2}{3} {4}効果判定成功！";
                    }

                    // Arguments in order: the effect's hit value and expression, the opposing hit
                    // value and expression, then the hit result's expression.
                    var showText = String.Format(format, ((Interface.IDicesData)Effect.EffectData).HitValue, Effect.EffectData.ToExpression(), checkResult.HitValue, checkResult.ToExpression(), Effect.EffectData.HitResult.ToExpression());

                    ShowEffectMessage(showText);
                }
            }
            return null;
        } 
    }
}
