/*
 * Gives the five basic class types in a fixed order.
 */
using System.Collections.Generic;
using QuestNotesCommon.Trigger;

namespace QuestNotesCommon.Utility.BasicIds
{
    /// <summary>
    /// 基本的な職業タイプです
    /// </summary>
    public static class BasicClassTypes
    {
        /// <summary>
        /// 基本の職業タイプ一覧です。
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ClassType> GetBasicClasses()
        {
            // The values are yielded lazily, so each enumeration reruns the iterator and returns
            // the same five values in this order.
            yield return ClassType.Warrior;
            yield return ClassType.Acolyte;
            yield return ClassType.Mage;
            yield return ClassType.Thief;
	        yield return ClassType.Archer;
        }
    }
}
