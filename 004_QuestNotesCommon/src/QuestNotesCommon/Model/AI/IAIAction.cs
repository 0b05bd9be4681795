using System.Threading.Tasks;
using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Model.AI
{
    /// <summary>
    /// AIアイテムが行うアクション・リアクションのインターフェース
    /// </summary>
    public interface IAIAction
    {
        /// <summary>
        /// アクションデータの作成に必要なデータを読み込む
        /// </summary>
        /// <returns>読み込みの完了</returns>
        Task Prepare();
    }

    public interface IAIAction<T> : IAIAction where T : ActionDataBase
    {
        /// <summary>
        /// アクションデータを作成する
        /// </summary>
        /// <param name="characterId">キャラクターId</param>
        /// <returns>アクションデータ</returns>
        T CreateActionData(string characterId);

    }
}
