using System;

namespace QuestNotesCommon.Model.Action
{
    /// <summary>
    /// 戦術モード
    /// </summary>
    public enum TacticsMode
    {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// アクション宣言
        /// </summary>
        Action,

        /// <summary>
        /// リアクション宣言
        /// </summary>
        Reaction,

        /// <summary>
        /// 結果
        /// </summary>
        Result,

        /// <summary>
        /// なし（アクティブシーン外の既定の行動）（<see cref="None"/>の別名）
        /// </summary>
        Default = None,
    }
}
