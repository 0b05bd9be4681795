using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Model.AI
{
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
