namespace QuestNotesCommon.Command
{
    /// <summary>
    /// コマンドを実行できるイベントの範囲（<see cref="CommandBase.CommandInvokerType"/>）
    /// </summary>
    public enum CommandInvokeType
    {
        /// <summary>
        /// 制限なし。どのシナリオのイベントからでも実行できる（コメント、分岐、変数、メッセージ等）
        /// </summary>
        None,

        /// <summary>
        /// 現在いるシナリオ自身のイベントからのみ実行できる（既定）
        /// </summary>
        Own,

        /// <summary>
        /// 現在いるシナリオ自身のイベントから、クエスト中に実行するもの（アイテムや所持金、装備の変更等）
        /// </summary>
        OwnWithQuest,

        /// <summary>
        /// 他のシナリオのイベントからも、アクティブシーン（戦闘等）中でなければ実行できる（移動、パーティー、ショップ等）
        /// </summary>
        Compact,
    }
}
