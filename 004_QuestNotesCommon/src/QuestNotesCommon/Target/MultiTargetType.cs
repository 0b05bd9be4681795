/*
 * Combines several targets: And needs all valid, Or needs any. Each member also has a "connection"
 * label.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Target
{
    public enum MultiTargetType
    {
        [Label("すべてのターゲットが有効")]
        [Label("、かつ、", "connection")]
        And,

        [Label("どれかのターゲットが有効")]
        [Label("と", "connection")]
        Or,
    }
}
