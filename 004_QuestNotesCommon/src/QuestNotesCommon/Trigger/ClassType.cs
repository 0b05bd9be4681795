/*
 * Character classes a trigger can match, each with a Japanese display label.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum ClassType
    {
        /// <summary>
        /// None is 0, so an unset class matches no class, and Master, the last member, is 12.
        /// </summary>
        [Label("なし")]
        None,

        [Label("ウォリアー")]
        Warrior,

        [Label("シーフ")]
        Thief,

        [Label("アーチャー")]
        Archer,

        [Label("メイジ")]
        Mage,

        [Label("アコライト")]
        Acolyte,

        [Label("ダンサー")]
        Dancer,

        [Label("アサシン")]
        Assassin,

        [Label("ナイト")]
        Knight,

        [Label("ドルイド")]
        Druid,

        [Label("バード")]
        Bard,

        [Label("バーサーカー")]
        Berserker,

        [Label("マスター")]
        Master
    }
}
