namespace QuestNotesCommon.Enums
{
    /// <summary>
    /// ステータス編集時の表示情報を表すクラス(定数のみを有する)
    /// </summary>
    public class StatusTextType
    {
        /// <summary>
        /// 修正パラメータを表示する。
        /// </summary>
        public const string Revision = "revision";

        /// <summary>
        /// 現在値、最大値をすべて表示する。
        /// </summary>
        public const string Full = "full";
    }
}
