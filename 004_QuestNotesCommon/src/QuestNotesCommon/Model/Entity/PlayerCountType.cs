/*
 * Player counts for a scenario. Each value equals its head count, One = 1 through Four = 4, and
 * None = 0.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Entity
{
    public enum PlayerCountType
    {
        [Label("-")]
        None,

        [Label("1人")]
        One,

        [Label("2人")]
        Two,

        [Label("3人")]
        Three,

        [Label("4人")]
        Four
    }
}
