using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// アイテムメッセージ種別
    /// </summary>
    public enum ItemMessageType
    {
        /// <summary>
        /// 取得
        /// </summary>
        [Label("入手")]
        [Description("アイテムを入手します")]
        Get,

        /// <summary>
        /// 削除
        /// </summary>
        [Label("削除")]
        [Description("アイテムを失います。")]
        Delete,

        /// <summary>
        /// 拾得
        /// </summary>
        [Browsable(false)]
        Pick,

        /// <summary>
        /// 置く
        /// </summary>
        [Browsable(false)]
        Drop,

        /// <summary>
        /// 使用
        /// </summary>
        [Browsable(false)]
        Use,

        /// <summary>
        /// 使用キャンセル
        /// </summary>
        [Browsable(false)]
        UseCancel,
    }
}
