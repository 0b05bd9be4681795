namespace QuestNotesCommon.Command
{
    /// <summary>
    /// ボードイベントで実行する前に、他のプレイヤーとイベントの進行を同期する必要があるコマンドを表します。
    /// </summary>
    public interface ISyncRequiredCommand
    {
    }
}
