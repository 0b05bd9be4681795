using QuestNotesCommon.Attribute;

namespace QuestNotesClientHtml.View.Main.Window.Party
{
    /// <summary>
    /// パーティフレンドの状態
    /// </summary>
    public enum CreatePartyFriendState
    {
        /// <summary>
        /// 招待していない
        /// </summary>
        [LabelAttribute("なし")]
        Not,
        /// <summary>
        /// 招待する
        /// </summary>
        [LabelAttribute("フレンド")]
        Friend,
        /// <summary>
        /// 招待した
        /// </summary>
        [LabelAttribute("申請中")]
        Inviting,
        /// <summary>
        /// 招待された
        /// </summary>
        [LabelAttribute("保留")]
        Invited,
        /// <summary>
        /// 自分
        /// </summary>
        [LabelAttribute("")]
        Own,
    }
}
