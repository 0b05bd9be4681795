namespace QuestNotesCommon.Command
{
    /// <summary>
    /// コマンドの編集・実行を補助する情報（名前、表示用の文字列等）を提供するオブジェクトを表します。
    /// </summary>
    public interface ICommandSupportObject
    {
    }
}
