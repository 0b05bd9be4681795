/*
 * Adjusts an effect's rolled result by a rate, working on the HitValue and HitDices recorded when
 * the value was rolled. The whole-result rates change the value by a share of HitValue. The
 * status-bonus rates take the first status-dice-count entries of HitDices plus the status bonus as
 * the part to scale, and need an action to find the actor. ToString builds the description, and
 * ToExpression splits the recorded result into a scaled part and a remainder for display.
 * ValueModifierBase declares the three operations, and its XmlInclude names RateValueModifier for
 * XML serialization.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Effect.ValueModifier
{
    /// <summary>
    /// 倍率による値補正。
    /// </summary>
    [Header("倍率")]
    [Description("指定した倍率に修正します。")]
    public class RateValueModifier
        : ValueModifierBase
    {
        /// <summary>
        /// 倍率の種類を取得、設定します。
        /// </summary>
        [Header("種類")]
        [Description("倍率の種類を指定します。")]
        public RateValuModifierType RateValuModifierType { get; set; }

        /// <summary>
        /// 補正を適用します。
        /// </summary>
        /// <param name="action">アクションデータ。</param>
        /// <param name="effectData">エフェクトのデータ。</param>
        /// <param name="value">対象の値。</param>
        /// <returns>補正した値。</returns>
        public override int Apply(IActionData action, EffectData effectData, int value)
        {
            // Adds HitValue again. With value 9 and HitValue 9, the result is 18.
            if (this.RateValuModifierType == RateValuModifierType.Double)
            {
                return value + effectData.HitValue;
            }
            else if (this.RateValuModifierType == RateValuModifierType.Half)
            {
                // Subtracts half of HitValue, and integer division drops the remainder. With value
                // 9 and HitValue 9, the result is 9 - 4 = 5.
                return value - effectData.HitValue / 2;
            }
            else if (this.RateValuModifierType == RateValuModifierType.OneThird)
            {
                // Leaves a third of HitValue in place of the whole. With value 9 and HitValue 9,
                // the result is 9 - 9 + 3 = 3.
                return value - effectData.HitValue + effectData.HitValue / 3;
            }
            else if (action != null)
            {
                if (this.RateValuModifierType == RateValuModifierType.DoubleStatusBonus)
                {
                    // The scaled part is the first N entries of HitDices, N being the actor's
                    // status dice count, plus the status bonus. With N 2, HitDices 5,2,6 and bonus
                    // 2, it adds 5 + 2 + 2 = 9.
                    var own = action.Character;
                    var dice = own.GetStatusDice(effectData.DependencyStatus);
                    var dices = effectData.HitDices.Take(dice).Sum();
                    var bonus = own.GetStatusBonusValue(effectData.DependencyStatus);
                    return value + bonus + dices;
                }
                else if (this.RateValuModifierType == RateValuModifierType.HalfStatusBonus)
                {
                    var own = action.Character;
                    var dice = own.GetStatusDice(effectData.DependencyStatus);
                    var dices = effectData.HitDices.Take(dice).Sum();
                    var bonus = own.GetStatusBonusValue(effectData.DependencyStatus);
                    // Removes half of the scaled part. A part of 9 removes 4.
                    var actionalValue = (dices + bonus) / 2;
                    return value - actionalValue;
                }
                else if (this.RateValuModifierType == RateValuModifierType.OneThirdStatusBonus)
                {
                    var own = action.Character;
                    var dice = own.GetStatusDice(effectData.DependencyStatus);
                    var dices = effectData.HitDices.Take(dice).Sum();
                    var bonus = own.GetStatusBonusValue(effectData.DependencyStatus);
                    // Leaves a third of the scaled part. A part of 9 gives -9 + 3 = -6.
                    var actionalValue = -bonus - dices + (bonus + dices) / 3;
                    return value + actionalValue;
                }
            }
            // Any other rate type returns the value unchanged.
            return value;
        }

        /// <summary>
        /// 文字列の表現を取得します。
        /// </summary>
        /// <param name="statusText">ステータスのテキスト。</param>
        /// <param name="valueText">値テキスト。</param>
        /// <returns>作成したテキスト。</returns>
        public override string ToString(string statusText, string valueText)
        {
            // The whole-result rates read as the value text followed by の and the label. The text
            // is put in parentheses only when both status text and value text are present.
            if (this.RateValuModifierType == RateValuModifierType.Double
                || this.RateValuModifierType == RateValuModifierType.Half
                || this.RateValuModifierType == RateValuModifierType.OneThird)
            {
                var text = LabelAttribute.GetText(this.RateValuModifierType, null);
                if (string.IsNullOrEmpty(statusText) || string.IsNullOrEmpty(valueText))
                {
                    return statusText + valueText + "の" + text;
                }
                else
                {
                    return string.Format("({0})の{1}", statusText + valueText, text);
                }
            }
            else if (this.RateValuModifierType == RateValuModifierType.DoubleStatusBonus
                || this.RateValuModifierType == RateValuModifierType.HalfStatusBonus
                || this.RateValuModifierType == RateValuModifierType.OneThirdStatusBonus)
            {
                // The status-bonus rates use the label's "name" text, placed between the status
                // text and the value text.
                var text = LabelAttribute.GetText(this.RateValuModifierType, "name");
                return statusText + "の" + text + valueText;
            }
            return statusText + valueText;
        }

        /// <summary>
        /// 値を持つエフェクトの実行時に使用する値の式を取得します。
        /// </summary>
        /// <param name="character">このValueを持つエフェクトの主。</param>
        /// <param name="effectData">このValueを持つエフェクトのデータ。</param>
        /// <returns>値の式。</returns>
        public override string ToExpression(Character character, EffectData effectData)
        {
            // Shows the whole recorded expression with the rate's "expression" label, in
            // parentheses when dice were rolled. Empty effect data gives an empty string.
            if (this.RateValuModifierType == RateValuModifierType.Double
                || this.RateValuModifierType == RateValuModifierType.Half
                || this.RateValuModifierType == RateValuModifierType.OneThird)
            {
                if (effectData.IsEmpty())
                {
                    return "";
                }
                var format = "{0}{1}";
                if (effectData.HitDices.Any())
                {
                    format = "({0}){1}";
                }
                return string.Format(format, effectData.ToExpression(), LabelAttribute.GetText(this.RateValuModifierType, "expression"));
            }
            else
            {
                // Splits the result into the status part, made of the first N dice plus the bonus,
                // and the rest. For example, HitValue 17 with HitDices 5,2,6, N 2 and bonus 2
                // gives a status part of 9, and a rest of 8 that holds the die 6.
                var dice = character.GetStatusDice(effectData.DependencyStatus);
                var bonus = character.GetStatusBonusValue(effectData.DependencyStatus);
                var hitDices = effectData.HitDices.Take(dice).ToList();
                var hitValue = hitDices.Sum() + bonus;
                var hitDicessData = new DicessData()
                {
                    HitDices = hitDices,
                    HitValue = hitValue,
                };
                var effectDicessData = new DicessData()
                {
                    HitDices = effectData.HitDices.Skip(dice).ToList(),
                    HitValue = effectData.HitValue - hitValue,
                };
                // When the rest is empty, the output is the labelled status part alone, or an
                // empty string when the status part is empty too.
                if (effectDicessData.IsEmpty())
                {
                    if (hitDicessData.IsEmpty())
                    {
                        return "";
                    }
                    else
                    {
                        var format = "{0}{1}";
                        if (hitDices.Any())
                        {
                            format = "({0}){1}";
                        }
                        return string.Format(format, hitDicessData.ToExpression(), LabelAttribute.GetText(this.RateValuModifierType, "expression"));
                    }
                }
                // When the status part is empty, the rest is shown without a label.
                if (hitDicessData.IsEmpty())
                {
                    return effectDicessData.ToExpression();
                }
                var prefixText = "+";
                if (effectDicessData.IsEmpty())
                {
                    prefixText = "";
                }
                // When both parts exist, the labelled status part comes first, followed by the
                // rest; the status part is in parentheses when it has dice.
                var format2 = "{0}{1}{2}{3}";
                if (hitDices.Any())
                {
                    format2 = "({0}){1}{2}{3}";
                }
                return string.Format(format2, hitDicessData.ToExpression(), LabelAttribute.GetText(this.RateValuModifierType, "expression"), prefixText, effectDicessData.ToExpression());
            }
        }

        /// <summary>
        /// このオブジェクトの文字列表現を返します。
        /// </summary>
        /// <returns>このインスタンスの文字列表現。</returns>
        public override string ToString()
        {
            // Uses the label with no key, the same text that ToString(statusText, valueText) uses
            // for the whole-result rates.
            return LabelAttribute.GetText(this.RateValuModifierType, null);
        }
    }

    /// <summary>
    /// 値を維持する補正を行うクラスのスーパークラス。
    /// </summary>
    [Bridge.Reflectable(Inherits = true)]
    [XmlInclude(typeof(RateValueModifier))]
    public abstract class ValueModifierBase
        : IValueModifier
    {
        /// <summary>
        /// 補正を適用します。
        /// </summary>
        /// <param name="action">アクションデータ。</param>
        /// <param name="effectData">エフェクトのデータ。</param>
        /// <param name="value">対象の値。</param>
        /// <returns>補正した値。</returns>
        public abstract int Apply(IActionData action, EffectData effectData, int value);

        /// <summary>
        /// 文字列の表現を取得します。
        /// </summary>
        /// <param name="statusText">ステータスのテキスト。</param>
        /// <param name="valueText">値テキスト。</param>
        /// <returns>作成したテキスト。</returns>
        public abstract string ToString(string statusText, string valueText);

        /// <summary>
        /// 値を持つエフェクトの実行時に使用する値の式を取得します。
        /// </summary>
        /// <param name="character">このValueを持つエフェクトの主。</param>
        /// <param name="effectData">このValueを持つエフェクトのデータ。</param>
        /// <returns>値の式。</returns>
        public abstract string ToExpression(Character character, EffectData effectData);
    }
}
