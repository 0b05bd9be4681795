namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 一つのコマンドの実行中に、複数の進捗（GoNext）を受け付けるコマンドのコンシューマーを表します。
    /// </summary>
    public interface IMultiCallCommandConsumer
    {
    }
}
