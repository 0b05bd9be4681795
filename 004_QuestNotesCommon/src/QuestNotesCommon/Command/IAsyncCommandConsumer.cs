using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 実行の開始処理が非同期に行われるコマンドのコンシューマーを表します。
    /// 進捗の適用や中断は、開始処理が完了してから行われます。
    /// </summary>
    public interface IAsyncCommandConsumer
    {
        /// <summary>
        /// 開始処理の完了を表すタスクを取得します。
        /// </summary>
        Task InvokingTask { get; }
    }
}
