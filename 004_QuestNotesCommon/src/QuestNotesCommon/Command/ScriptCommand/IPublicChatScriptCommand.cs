namespace QuestNotesCommon.Command.ScriptCommand
{
    /// <summary>
    /// 結果をチャットの発言として公開するチャットコマンドを表します。
    /// チャットが禁止されている間は利用できません。
    /// </summary>
    public interface IPublicChatScriptCommand : IScriptCommand
    {
    }
}
