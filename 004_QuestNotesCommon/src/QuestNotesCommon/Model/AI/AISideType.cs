using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.AI
{
    /// <summary>
    /// AIサイド種別
    /// </summary>
    public enum AISideType
    {
        /// <summary>
        /// 味方
        /// </summary>
        [Label("味方")]
        Player,

        /// <summary>
        /// 敵
        /// </summary>
        [Label("敵")]
        Enemy,

        /// <summary>
        /// その他
        /// </summary>
        [Label("その他")]
        Other,
    }
}
