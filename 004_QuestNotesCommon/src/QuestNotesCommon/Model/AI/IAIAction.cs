using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Model.AI
{
    /// <summary>
    /// AIアイテムが行うアクション・リアクション（<see cref="AIActionBase"/>、<see cref="AIReactionBase"/>）のインターフェース
    /// </summary>
    public interface IAIAction
    {
    }

    /// <summary>
    /// Typed IAIAction. T must derive from ActionDataBase, and CreateActionData builds it for the
    /// given character Id.
    /// </summary>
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
