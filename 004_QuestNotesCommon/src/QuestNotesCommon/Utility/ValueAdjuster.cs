/*
 * Clamps comparable values to a lower bound or to a range, comparing through IComparable<T>.
 */
using System;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// 値を範囲に収めるユーティリティ
    /// </summary>
    public static class ValueAdjuster
    {
        /// <summary>
        /// 値が最小値より小さい場合は最小値を返します。
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="min">最小値</param>
        public static T AtLeast<T>(this T value, T min) where T : IComparable<T>
        {
            // A null reference-type value throws NullReferenceException here, since CompareTo is
            // called on it.
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            return value;
        }

        /// <summary>
        /// 値を最小値から最大値までの範囲に収めます。
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        public static T Within<T>(this T value, T min, T max) where T : IComparable<T>
        {
            // Min is tested first, so Within(15, 0, 10) gives 10. With min 10 and max 5, the value
            // 7 gives 10 while 12 gives 5.
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (value.CompareTo(max) > 0)
            {
                return max;
            }
            return value;
        }
    }
}
