using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// ボードオブジェクトのプロパティを設定するコマンドを表します。
    /// </summary>
    public interface IBoardObjectCommand
    {
        /// <summary>
        /// 設定するボードオブジェクトのプロパティを取得または設定します。
        /// </summary>
        BoardObject BoardObject { get; set; }
    }
}
