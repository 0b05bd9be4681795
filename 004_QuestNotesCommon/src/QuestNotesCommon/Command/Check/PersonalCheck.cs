/*
 * Runs a check made by the consumer's own character alone. It validates that this character may
 * check, takes the one CheckResult produced for it and reports the outcome. Reporting broadcasts
 * the will spent, stores the achieved value in a variable, plays the talk phrase and dice sound,
 * then builds the consumer's content text and log lines. Finally it hands the result to the check
 * window. Success is always judged against the consumer's replaced target value.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Command.Check
{
	public class PersonalCheck : CheckBase
	{
		public PersonalCheck(CheckCommandConsumerBase consumer) : base(consumer)
		{
		}

		public override bool Validate(EventInvoker invoker)
		{
			if (!base.Validate(invoker))
			{
				return false;
			}
			// The base checks run first, and this adds the rule that the sole participant must be
			// able to check.
			if (!this.CanCheck(base.Consumer.Character))
			{
				MasterUtility.AddLog("参加者がチェックをすることができません。", CommandLogType.Error);
				return false;
			}
			return true;
		}

		protected override IEnumerable<Character> GetAttendCharacters()
		{
			// Only the consumer's character attends, so the result list is expected to hold
			// exactly one entry, which is read with First; an empty list would make First throw.
			yield return base.Consumer.Character;
			yield break;
		}

		public override bool GetResult()
		{
			return this.CheckResultList.First().IsSuccess(base.Consumer.ReplacedTargetValue);
		}

		protected override void ShowResult()
		{
			this.BroadcastWillUse(base.Consumer.WillCount);
			CheckResult checkResult = this.CheckResultList.First();
			this.SetVariableResult(checkResult.HitValue);
			this.ShowTalkPhrase(checkResult.CharacterId, this.GetResult());
			UserDataManager.SoundManager.PlaySystemSound("Sound/dice.mp3", 1.0);
			this.SetContent(this.GetResult(), checkResult);
			base.Consumer.CheckWindow.ShowResult(checkResult, null);
		}

		private void SetContent(bool isSuccess, CheckResult result)
		{
			if (result.HitResult == HitResult.Critical)
			{
				UserDataManager.SoundManager.PlaySystemSound("Sound/critical.mp3", 1.0);
				// Critical and fumble replace Content outright, while other results append their
				// result text to whatever Content already holds.
				base.Consumer.Content = "クリティカル！" + Environment.NewLine;
			}
			else if (result.HitResult == HitResult.Fumble)
			{
				UserDataManager.SoundManager.PlaySystemSound("Sound/fumble.mp3", 1.0);
				base.Consumer.Content = "ファンブル！" + Environment.NewLine;
			}
			base.Consumer.Content += this.GetResultText(isSuccess);
			UserDataManager.MainView.LogView.AddMessage(base.Consumer.Content, null);
			string message = string.Format("目標値：{0}", base.Consumer.ReplacedTargetValue);
			UserDataManager.MainView.LogView.AddMessage(message, null);
			string message2 = string.Format("達成値：{0}{1}", result.HitValue, result.ToExpression());
			UserDataManager.MainView.LogView.AddMessage(message2, null);
			// Content ends up with the result, target and achieved lines, each of which was also
			// logged separately above.
			base.Consumer.Content += Environment.NewLine + message + Environment.NewLine + message2;
			// The notification type follows the success flag.
			base.SetNotifyType(isSuccess);
		}
	}
}
