using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// 詳細種別
    /// </summary>
    public enum DetailType
    {
        /// <summary>
        /// キャラクター
        /// </summary>
        [Label("キャラクター")]
        Character,

        /// <summary>
        /// アイテム
        /// </summary>
        [Label("アイテム")]
        Item,

        /// <summary>
        /// スキル
        /// </summary>
        [Label("スキル")]
        Skill,
    }
}
