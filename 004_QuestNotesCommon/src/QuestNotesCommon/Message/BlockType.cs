using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ブロック種別
    /// </summary>
    public enum BlockType
    {
        /// <summary>
        /// キャラクター
        /// </summary>
        [Label("キャラクター")]
        Character,

        /// <summary>
        /// 単語
        /// </summary>
        [Label("単語")]
        Word,

        /// <summary>
        /// ユーザー
        /// </summary>
        [Label("ユーザー")]
        User,
    }
}
