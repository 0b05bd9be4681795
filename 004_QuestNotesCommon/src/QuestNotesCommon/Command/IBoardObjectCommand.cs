namespace QuestNotesCommon.Command
{
    /// <summary>
    /// ボードオブジェクトのプロパティ（<see cref="Model.Entity.BoardObject"/>）を設定して作成・変更するコマンドを表します。
    /// </summary>
    public interface IBoardObjectCommand
    {
    }
}
