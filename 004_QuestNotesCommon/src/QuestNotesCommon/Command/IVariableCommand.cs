using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 変数に値を代入するコマンドを表します。
    /// </summary>
    public interface IVariableCommand
    {
        /// <summary>
        /// 代入先の変数IDを取得します。
        /// </summary>
        VariableId VariableId { get; }

        /// <summary>
        /// 保存しない（一時変数として適用する）かどうかを取得します。
        /// </summary>
        bool IsTemporary { get; }

        /// <summary>
        /// 変数の保存結果を代入する変数IDを取得します。
        /// </summary>
        VariableId ResponseId { get; }
    }
}
