namespace QuestNotesCommon.Command
{
    /// <summary>
    /// イベントのコマンドリストに格納され、シナリオと共に保存されるコマンドのデータを表します。
    /// </summary>
    public interface ICommandData
    {
    }
}
