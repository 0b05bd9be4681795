using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Enums
{
    /// <summary>
    /// 権限
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// 一般
        /// </summary>
        [Label("一般")]
        Free,

        /// <summary>
        /// プレミアム
        /// </summary>
        [Label("プレミアム")]
        Premium,

        /// <summary>
        /// 管理者
        /// </summary>
        [Label("管理者")]
        Administrator,

        /// <summary>
        /// 初心者のパトロン
        /// </summary>
        [Label("初心者のパトロン")]
        Patron1,

        /// <summary>
        /// パトロン
        /// </summary>
        [Label("パトロン")]
        Patron2,

        /// <summary>
        /// 熟練のパトロン
        /// </summary>
        [Label("熟練のパトロン")]
        Patron3,

        /// <summary>
        /// 栄誉のパトロン
        /// </summary>
        [Label("栄誉のパトロン")]
        Patron4,

        /// <summary>
        /// 会員種別なし(Free の別名)
        /// </summary>
        None = Free,
    }
}
