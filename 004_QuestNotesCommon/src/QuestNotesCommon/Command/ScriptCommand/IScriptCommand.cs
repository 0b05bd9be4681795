using QuestNotesCommon.Message;

namespace QuestNotesCommon.Command.ScriptCommand
{
    /// <summary>
    /// チャット欄の宛先に「/」で始まる名前で指定して実行するチャットコマンドを表します。
    /// 名前は<see cref="object.ToString"/>で返します。
    /// </summary>
    public interface IScriptCommand
    {
        /// <summary>
        /// 発言に制限のあるパブリックボードで、発言と同じ間隔の制限を受けるかどうかを取得します。
        /// </summary>
        bool IsPublicRestricted { get; }

        /// <summary>
        /// 指定した送信範囲のチャットで利用できるかどうかを返します。
        /// </summary>
        /// <param name="type">チャットの送信範囲</param>
        bool CanUse(BroadcastType type);

        /// <summary>
        /// コマンドを実行します。
        /// </summary>
        /// <param name="text">入力された引数</param>
        /// <param name="type">チャットの送信範囲</param>
        /// <param name="to">個別チャットの宛先キャラクターID</param>
        void Invoke(string text, BroadcastType type, string to = null);
    }
}
