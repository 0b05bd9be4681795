/*
 * Replaces every die whose value satisfies Operator against Value and keeps the others in place.
 * By default it picks dice equal to 1.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility;
using System.Collections.Generic;

namespace QuestNotesCommon.Effect.DiceChanger
{
    [Description("条件にあった値をダイスを指定します。")]
    [Header("ダイス値")]
    public class ValueDiceChanger : DiceChangerBase
    {
        public ValueDiceChanger()
            : base()
        {
            Value = 1;
            Operator = ComparisonOperator.Equal;
        }

        [Header("値")]
        [Description("値を指定します。")]
        public int Value { get; set; }

        [Description("判定の演算子を指定します。")]
        [Header("演算子")]
        public ComparisonOperator Operator { get; set; }


        public override IEnumerable<int> Change(IEnumerable<int> dices)
        {
            foreach (var item in dices)
            {
                // Each die is tested on its own, so every match is replaced, each with its own
                // ChangeDice result.
                if (Operator.IsMatch(item, Value))
                {
                    yield return ChangeDice();
                }
                else
                {
                    yield return item;
                }
            }
        }

        public override string ToString(bool isPast)
        {
            // Joins the value, the operator's "text" label and the To phrase into one sentence.
            return string.Format("{0}{1}のダイスを{2}", Value, LabelAttribute.GetText<ComparisonOperator>(Operator, "text"), GetToText(isPast));
        }
    }
}
