/*
 * Counts how often one completion candidate is used, with a separate counter for each source:
 * scenario, board and event. AddCount and RemoveCount choose the counter by AutoCompleteType.
 * IsEmptyCount reports true once all three counters are at zero or below.
 */
#region

using QuestNotesCommon.Extend;

#endregion

namespace QuestNotesCommon.Model.Editor.AutoComplete
{
    public class AutoCompleteItem
    {
        public int Count { get; set; }

        public string Value { get; set; }

        public int BoardCount { get; set; }

        public int ScenarioCount { get; set; }

        /// <summary>
        /// Any type other than Scenario, Board or Event leaves every counter unchanged.
        /// </summary>
        public void AddCount(AutoCompleteType type)
        {
            if (type == AutoCompleteType.Scenario)
            {
                ScenarioCount++;
            }
            else if (type == AutoCompleteType.Board)
            {
                BoardCount++;
            }
            else if (type == AutoCompleteType.Event)
            {
                Count++;
            }
        }

        /// <summary>
        /// Counters are not clamped, so removing more often than adding drives one negative, and
        /// IsEmptyCount treats that the same as zero.
        /// </summary>
        public void RemoveCount(AutoCompleteType type)
        {
            if (type == AutoCompleteType.Scenario)
            {
                ScenarioCount--;
            }
            else if (type == AutoCompleteType.Board)
            {
                BoardCount--;
            }
            else if (type == AutoCompleteType.Event)
            {
                Count--;
            }
        }

        /// <summary>
        /// 補完の数がすべて0以下の場合trueを返します
        /// </summary>
        public bool IsEmptyCount()
        {
            if (Count <= 0 && BoardCount <= 0 && ScenarioCount <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The candidate's text is its string form, which is null while Value is unset.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }
}
