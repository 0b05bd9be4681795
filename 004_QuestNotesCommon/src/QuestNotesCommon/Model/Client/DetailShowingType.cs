using QuestNotesCommon.Attribute;
namespace QuestNotesCommon.Model.Client
{
    /// <summary>
    /// 詳細表示タイプ
    /// </summary>
    public enum DetailShowingType
    {
        /// <summary>
        /// 常に表示
        /// </summary>
        [Label("毎回表示")]
        Always,

        /// <summary>
        /// 一度のみ表示
        /// </summary>
        [Label("一度のみ表示（ログイン毎）")]
        Once,

        /// <summary>
        /// 表示しない
        /// </summary>
        [Label("表示しない")]
        Never,
    }
}
