using System;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 通知処理タイプ
    /// </summary>
    public enum NotifyType
    {
        /// <summary>
        /// 記述
        /// </summary>
        Write,

        /// <summary>
        /// アクション
        /// </summary>
        Action,

        /// <summary>
        /// リアクション
        /// </summary>
        Reaction,

        /// <summary>
        /// ナビゲート
        /// </summary>
        Navigate,

    }
}
