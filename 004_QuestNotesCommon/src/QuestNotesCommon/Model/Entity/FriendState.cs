/*
 * Friend relation states with Japanese labels. None, value 0, is labelled as an established
 * friend.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Entity
{
    public enum FriendState
    {
        [Label("フレンド")]
        None,

        [Label("申請中")]
        Inviting,

        [Label("保留")]
        Invited,

        /// <summary>
        /// Accepted, Friended and Confirmed alias None, Waiting and WaitForAccept alias Invited,
        /// and Requesting aliases Inviting.
        /// </summary>
        Accepted = None,

        Waiting = Invited,

        Requesting = Inviting,

        Friended = None,

        Confirmed = None,

        WaitForAccept = Invited,
    }
}
