using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Model.AI
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// AIワーカーのインターフェース
    /// </summary>
    public interface IAIWorker
    {
        /// <summary>
        /// NPCアクションを送信する。
        /// </summary>
        void SendNpcAction();

        /// <summary>
        /// NPCリアクションを送信する。
        /// </summary>
        /// <param name="actionDatas">アクションデータの列</param>
        void SendNpcReaction(List<ActionData> actionDatas);

        /// <summary>
        /// NPCのデフォルトを実行する。
        /// </summary>
        void StartNpcDefault();

        /// <summary>
        /// デフォルトを停止する。
        /// </summary>
        void StopDefault();

        /// <summary>
        /// アクションを呼び出す。
        /// </summary>
        /// <param name="character">キャラクター</param>
        /// <returns>成功したら、true そうでなければ、false</returns>
        bool InvokeDefaultAction(Character character);
    }
}
