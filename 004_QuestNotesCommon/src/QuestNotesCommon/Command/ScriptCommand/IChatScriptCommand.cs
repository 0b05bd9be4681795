namespace QuestNotesCommon.Command.ScriptCommand
{
    /// <summary>
    /// 入力中の通知を送る、チャットの発言を送信するチャットコマンドを表します。
    /// </summary>
    public interface IChatScriptCommand : IScriptCommand
    {
    }
}
