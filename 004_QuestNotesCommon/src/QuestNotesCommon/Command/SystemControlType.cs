using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 操作するシステムコントロールの種類
    /// </summary>
    public enum SystemControlType
    {
        /// <summary>
        /// ボード
        /// </summary>
        [Label("ボード")]
        Board,

        /// <summary>
        /// パーティーの表示
        /// </summary>
        [Label("パーティー")]
        Party,

        /// <summary>
        /// ゲストの表示
        /// </summary>
        [Label("ゲスト")]
        Guest,

        /// <summary>
        /// お知らせ（プッシュメッセージ）の表示
        /// </summary>
        [Label("お知らせ")]
        NoticeLog,
    }
}
