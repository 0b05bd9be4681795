/*
 * Operations a trigger can apply to an array variable: read an element, count it, test membership,
 * find a position, or take the average, maximum or minimum of its elements.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum VariableCollectionTriggerType
    {
        /// <summary>
        /// No member has an explicit number, so values follow declaration order from 0; inserting a
        /// member shifts every later value.
        /// </summary>
        [Label("値")]
        [Description("指定した位置の値を指定します")]
        Value,
        [Label("個数")]
        [Description("配列の個数を指定します")]
        Count,
        [Label("含んでいるか")]
        [Description("値を配列が含んでいるかを指定します。")]
        Contains,
        [Label("要素の位置")]
        [Description("値の配列内の位置を指定します")]
        IndexOf,
        [Label("平均")]
        [Description("配列の要素の平均の値を指定します。")]
        Average,
        [Label("最大")]
        [Description("配列の要素のうち最大の値を指定します")]
        Max,
        [Label("最小")]
        [Description("配列の要素のうち最小の値を指定します")]
        Min,
    }
}
