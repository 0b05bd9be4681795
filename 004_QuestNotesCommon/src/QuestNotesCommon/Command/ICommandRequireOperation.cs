namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 実行にプレイヤーの操作（入力・選択等）を必要とするコマンドを表します。
    /// スキップ中でもバックグラウンドで処理されず、中断から再開する際はこのコマンドから再開します。
    /// </summary>
    public interface ICommandRequireOperation
    {
    }
}
