/*
 * Handles a received invite cancellation according to the invite type it names. A friend cancel
 * drops the sender from the player's friend list and closes the invite window. A party cancel only
 * closes the window. A trade cancel ends the open trade with the sender. A quest cancel sends the
 * player back to the quest point, but only if the player is in a quest and did not send the
 * cancel. Derived classes supply the window closing through CloseInviteWindow.
 */
using System.Linq;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.ViewModel;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// 招待をキャンセルするためのメッセージです。
	/// </summary>
	public class CancelMessage : InviteMessageBase
	{
	}

    public abstract class CancelMessageConsumerBase : MessageConsumerBase<CancelMessage>
    {
        public override void Invoke()
        {
            if (this.Message.InviteType == InviteType.Friend)
            {
                this.CancelFriend();
                this.CloseInviteWindow();
            }
            if (this.Message.InviteType == InviteType.Party)
            {
                this.CloseInviteWindow();
            }
            if (this.Message.InviteType == InviteType.Trade)
            {
                this.CancelTrade();
            }
            if (this.Message.InviteType == InviteType.Quest)
            {
                this.CancelQuest();
            }
        }

        private void CancelFriend()
        {
            // The sender's id is matched against the friend list; when no entry matches, nothing
            // is removed.
            var friend = UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Where(p => p.Id == this.Message.FromCharacterId).FirstOrDefault();
            if (friend != null)
            {
                UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Remove(friend);
            }
        }

        private void CancelTrade()
        {
            var tradeViewModel = UserDataManager.TradeManager.Get(this.Message.FromCharacterId);
            // Trades are looked up by the sender's id; with no open trade, nothing is logged or
            // cancelled.
            if (tradeViewModel != null)
            {
                UserDataManager.MainView.LogView.AddMessage("キャンセルされました。");
                tradeViewModel.Cancel();
            }
        }

        private void CancelQuest()
        {
            // クエストに参加していたらクエストポイントに戻る
            if (this.Message.FromCharacterId != UserDataManager.Character.Id && UserDataManager.IsInQuest())
            {
                var message = "クエストはキャンセルされました。" + System.Environment.NewLine + "クエストポイントに戻ります。";
                // The return to the quest point runs only after the modal's task completes, and it
                // runs on the dispatcher.
                DependencyUtility.Current.ShowModalNotifyTaskAsync(message, View.NotifyWindowButton.OK, View.NotifyWindowType.Caution).ContinueWithOnDispatcher(p =>
                {
                    UserDataManager.BoardNavigator.ReturnQuestPointAsync();
                });
            }
        }

        protected abstract void CloseInviteWindow();
    }
}
