using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Model.AI.Creator
{
    /// <summary>
    /// AIから見たキャラクターの操作状態（<see cref="OperationStateType"/>）の区分
    /// </summary>
    public static class CharacterOperationState
    {
        /// <summary>
        /// AIによる行動の作成が止められている（プレイヤーが手動で操作する）状態
        /// </summary>
        public const OperationStateType Stop = OperationStateType.DefaultManual;
    }
}
