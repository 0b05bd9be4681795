/*
 * Adds the message's Value to the user's honor when the player is the target, then logs a gain or
 * a loss; messages for other characters are ignored.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using System;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// 名誉ポイントメッセージ
	/// </summary>
	public class HonorMessage : ValueTargetMessageBase
	{
	}

	/// <summary>
	/// 受け取った際の動作
	/// </summary>
	[ConsumerType(typeof(HonorMessage))]
	public class HonorMessageConsumer : MessageConsumerBase<HonorMessage>
	{
		public override void Invoke()
		{
			if (this.Message.TargetCharacterId == UserDataManager.Character.Id)
			{
				UserDataManager.User.Honor += this.Message.Value;
				// Zero is logged as a loss; a Value of -5 lowers Honor by 5 and logs 5 points
				// lost.
				if (this.Message.Value > 0)
				{
					UserDataManager.MainView.LogView.AddMessage(string.Format("{0}名誉点 手に入れた。", this.Message.Value));
				}
				else
				{
					UserDataManager.MainView.LogView.AddMessage(string.Format("{0}名誉点 失った。", Math.Abs(this.Message.Value)));
				}
			}
		}
	}
}
