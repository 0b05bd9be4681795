/*
 * Expected play time brackets, from 15 minutes up to two hours or more.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Entity
{
    public enum RequireTimeType
    {
        [Label("-")]
        None,

        [Label("15分")]
        VeryShort,

        [Label("30分")]
        Short,

        [Label("1時間")]
        Medium,

        [Label("2時間以上")]
        Long,

        /// <summary>
        /// Infinity shares None's value 0, the same as an unset field.
        /// </summary>
        Infinity = None
    }
}
