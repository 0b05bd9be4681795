/*
 * Recommended level brackets for a scenario. None, value 0, is labelled "-".
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Entity
{
    public enum TargetLevelType
    {
        [Label("-")]
        None,

        [Label("初心者")]
        Novice,

        /// <summary>
        /// Level5 and Over are Browsable(false), but their values stay between the other members.
        /// </summary>
        [Label("～5")]
        [Browsable(false)]
        Level5,

        [Label("～10")]
        Level10,

        [Label("11～20")]
        Level20,

        [Label("21～")]
        Level30,

        [Label("31以上")]
        [Browsable(false)]
        Over,

        /// <summary>
        /// Unspecified and NoConstraint both equal None, 0, so they cannot be told apart from an
        /// unset value.
        /// </summary>
        Unspecified = None,

        NoConstraint = None,
    }
}
