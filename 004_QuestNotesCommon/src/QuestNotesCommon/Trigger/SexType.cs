/*
 * Character sex used to pick trigger targets, with a label and a description on each member.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum SexType
    {
        [Label("男性")]
        [Description("男性のキャラクターを指定します。")]
        Man,
        [Label("女性")]
        [Description("女性のキャラクターを指定します。")]
        Woman,
    }
}
