using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model
{
    /// <summary>
    /// フレーズ種別
    /// </summary>
    public enum PhraseType
    {
        /// <summary>
        /// 一人称
        /// </summary>
        [Label("一人称")]
        FirstPerson,

        /// <summary>
        ///ニ人称
        /// </summary>
        [Label("ニ人称")]
        SecondPerson,

        /// <summary>
        /// パーティ着信時
        /// </summary>
        [Label("パーティー参加時")]
        InviteParty,

        /// <summary>
        /// クエストクリア時
        /// </summary>
        [Label("クエストクリア時")]
        QuestClear,

        /// <summary>
        /// クエスト失敗時
        /// </summary>
        [Label("クエスト失敗時")]
        QuestFailure,

        /// <summary>
        /// 判定成功時
        /// </summary>
        [Label("判定成功時")]
        CheckSuccess,

        /// <summary>
        /// 判定失敗時
        /// </summary>
        [Label("判定失敗時")]
        CheckFailure,

        /// <summary>
        /// 補助・回復された
        /// </summary>
        [Label("補助・回復された時")]
        Assisted,

        /// <summary>
        /// 重傷
        /// </summary>
        [Label("重傷時")]
        Injured,

        /// <summary>
        /// 気絶
        /// </summary>
        [Label("気絶時")]
        Knockedout,

        /// <summary>
        /// お礼
        /// </summary>
        [Label("お礼メッセージ")]
        Invited,
    }
}
