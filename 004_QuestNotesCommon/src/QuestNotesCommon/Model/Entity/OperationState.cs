using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// キャラクターの操作状態
    /// </summary>
    public enum OperationState
    {
        /// <summary>
        /// プレイヤーが操作していない（ログアウト中のプレイヤーキャラクター、NPC、同行中のパーティーメンバー）
        /// </summary>
        [Label("オフライン")]
        Offline,

        /// <summary>
        /// ログイン中のプレイヤーが自分で操作している
        /// </summary>
        [Label("オンライン")]
        Online,
    }
}
