using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// イベントの進行を待ち合わせる相手の種類
    /// </summary>
    public enum EventSyncType
    {
        /// <summary>
        /// ログインしているパーティーのキャラクター
        /// </summary>
        [Label("パーティー")]
        Party,

        /// <summary>
        /// ログインしているボード内のキャラクター
        /// </summary>
        [Label("ボード")]
        Board,
    }
}
