/*
 * Which characters a trigger check targets, relative to the one doing the check; Self and
 * PlayerLeader are aliases that share the values of Own and Leader.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum SideType
    {
        [Label("自分")]
        [Description("判定者自身を指定します。")]
        Own,
        [Label("自分以外")]
        [Description("判定者以外を指定します。")]
        Other,
        [Label("パーティー")]
        [Description("判定者のパーティーを指定します。")]
        Party,
        [Label("味方")]
        [Description("判定者と同じサイドのキャラクターを指定します。")]
        Side,
        [Label("敵")]
        [Description("判定者と違うサイドのキャラクターを指定します。")]
        Enemy,
        [Label("リーダー")]
        [Description("パーティーのリーダーを指定します。")]
        Leader,

        /// <summary>
        /// Alias with the same underlying value as Own, so parsing or casting either name gives one
        /// value.
        /// </summary>
        Self = Own,

        PlayerLeader = Leader,
    }
}
