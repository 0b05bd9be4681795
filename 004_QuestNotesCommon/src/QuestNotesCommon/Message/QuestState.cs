using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// クエスト状態
    /// </summary>
    public enum QuestState
    {
        /// <summary>
        /// スタート
        /// </summary>
        [Description("クエストを開始します。")]
        [Browsable]
        [Label("スタート")]
        Started, 
    
        /// <summary>
        /// クリア
        /// </summary>
        [Label("クリア")]
        [Description("クエストを達成します。")]
        Cleared,

        /// <summary>
        /// 失敗
        /// </summary>
        [Label("失敗")]
        [Description("クエストを失敗します。")]
        Failed,

        /// <summary>
        /// キャンセル
        /// </summary>
        [Label("キャンセル")]
        [Description("クエストを終了させてクエストポイントに戻ります。キャラクター変数は初期化されます。")]
        Canceled,

        /// <summary>
        /// 保留
        /// </summary>
        [Label("キャラクター変数をリセットしないで、キャンセル")]
        [Description("クエストを終了させてクエストポイントに戻ります。キャラクター変数は初期化されません。")]
        Abeyance,

        /// <summary>
        /// クリア済み
        /// </summary>
        [Browsable]
        [Label("クリア済み")]
        [Description("クエストはクリア済みです。")]
        Completed,
    }
}
