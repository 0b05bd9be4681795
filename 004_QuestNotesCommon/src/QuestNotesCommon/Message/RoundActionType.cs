using System;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ラウンドアクション種別
    /// </summary>
    public enum RoundActionType
    {
        /// <summary>
        /// アクション
        /// </summary>
        Action,

        /// <summary>
        /// リアクション
        /// </summary>
        Reaction,

        /// <summary>
        /// リアクション(キャンセル許可）
        /// </summary>
        ReactionWithCancel,

        /// <summary>
        /// アクションの宣言(Action の別名)
        /// </summary>
        Plot = Action,
    }
}
