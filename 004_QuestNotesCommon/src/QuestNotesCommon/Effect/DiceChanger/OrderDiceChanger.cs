/*
 * Replaces the Count lowest dice, or the highest when IsDescendnent is set. Untouched dice keep
 * their values, and every die keeps its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect.DiceChanger
{
    [Header("ダイスの順位")]
    [Description("出目の順番から指定個数変更します。")]
    public class OrderDiceChanger : DiceChangerBase
    {

        /// <summary>
        /// Count starts at 1 and the bool starts false, so the default replaces the single lowest
        /// die.
        /// </summary>
        public OrderDiceChanger():base()
        {
            Count = 1;
        }

        /// <summary>
        /// 変更する個数
        /// </summary>
        [Header("個数")]
        [Description("変更する個数を変更します。")]
        public int Count { get; set; }

        /// <summary>
        /// 昇順か降順か
        /// </summary>
        [Header("降順")]
        [Description("昇順か降順かを指定します。")]
        public bool IsDescendnent { get; set; }


        /// <summary>
        /// The input is enumerated twice, once to sort and once to rewrite, so it must yield the
        /// same values both times.
        /// </summary>
        public override IEnumerable<int> Change(IEnumerable<int> dices)
        {
            List<int> changeTarget;

            if (IsDescendnent)
            {
                changeTarget = dices
                    .OrderByDescending(p => p)
                    .Take(Count)
                    .ToList();
            }
            else
            {
                changeTarget = dices
                    .OrderBy(p => p)
                    .Take(Count)
                    .ToList();
            }

            // changeTarget works as a multiset: each hit removes one copy. [3,1,1,5] ascending
            // with Count 1 targets [1], so only the first 1 is replaced. Count 2 replaces both.
            // Count at or below zero replaces nothing.
            foreach (var item in dices)
            {
                if (changeTarget.Contains(item))
                {
                    var index = changeTarget.IndexOf(item);
                    changeTarget.RemoveAt(index);

                    yield return ChangeDice();
                }
                else
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// A count of 1 uses the "most" wording; larger counts name the count.
        /// </summary>
        public override string ToString(bool isPast)
        {
            if (IsDescendnent)
            {
                if (Count == 1)
                {
                    return string.Format("最も高いダイスを{0}", GetToText(isPast));
                }
                else
                {
                    return string.Format("高い順に{0}つのダイスを{1}", Count, GetToText(isPast));
                }
            }
            else
            {
                if (Count == 1)
                {
                    return string.Format("最も低いダイスを{0}", GetToText(isPast));
                }
                else
                {
                    return string.Format("低い順に{0}つのダイスを{1}", Count, GetToText(isPast));
                }
            }
        }
    }

}
