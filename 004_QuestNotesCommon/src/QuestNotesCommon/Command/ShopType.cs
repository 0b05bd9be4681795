using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 可能な行動の違いによるショップの種類
    /// </summary>
    public enum ShopType
    {
        /// <summary>
        /// 購入と売却ができる
        /// </summary>
        [Label("購入・売却")]
        Both,

        /// <summary>
        /// 購入のみできる
        /// </summary>
        [Label("購入")]
        Buy,

        /// <summary>
        /// 売却のみできる
        /// </summary>
        [Label("売却")]
        Sell,

        /// <summary>
        /// 購入と売却ができる（<see cref="Both"/>の別名）
        /// </summary>
        [Browsable(false)]
        All = Both,
    }
}
