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

        /// <summary>
        /// アクション宣言（<see cref="Action"/>の別名）
        /// </summary>
        Tactics = Action,

        /// <summary>
        /// 同時に宣言するアクション宣言（<see cref="Action"/>の別名）
        /// </summary>
        Simultaneity = Action,

        /// <summary>
        /// リアクション宣言（<see cref="Reaction"/>の別名）
        /// </summary>
        ReactionDeclaration = Reaction,

        /// <summary>
        /// 即時に実行するリアクション宣言（<see cref="Reaction"/>の別名）
        /// </summary>
        ImmediatelyExecutable = Reaction,

        /// <summary>
        /// 対象の行動に対するリアクション宣言（<see cref="Reaction"/>の別名）
        /// </summary>
        Game = Reaction,
    }
}
