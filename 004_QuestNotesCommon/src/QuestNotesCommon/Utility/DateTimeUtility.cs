/*
 * Computes the next moment, strictly after a given time, at which the clock shows a chosen whole
 * hour.
 */
using System;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// 日時を扱うユーティリティ
    /// </summary>
    public static class DateTimeUtility
    {
        /// <summary>
        /// 指定した日時より後で、最初に指定した時刻(時ちょうど)になる日時を返します。
        /// 例えば5時を指定すると、4時なら同じ日の5時、5時以降なら翌日の5時を返します。
        /// </summary>
        /// <param name="dateTime">基準の日時</param>
        /// <param name="hour">時(0～23)</param>
        public static DateTime GetNextTargetHour(DateTime dateTime, int hour)
        {
            // Starts from midnight of the same day plus hour. The hour isn't range-checked, so 25
            // lands on 01:00 of the next day.
            var target = dateTime.Date.AddHours(hour);
            // An equal time counts as already passed. With hour 5, 04:30 gives 05:00 the same day,
            // while exactly 05:00 gives 05:00 the next day.
            if (target <= dateTime)
            {
                target = target.AddDays(1);
            }
            return target;
        }
    }
}
