using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 友人の活動
    /// </summary>
    public enum FriendActivity
    {
        /// <summary>
        /// クエスト
        /// </summary>
        Quest,

        /// <summary>
        /// 一般盤面の起動
        /// </summary>
        OpenBoard,

        /// <summary>
        /// クエストを開始した(Quest の別名)
        /// </summary>
        OpenQuest = Quest,
    }
}
