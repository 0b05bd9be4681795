/*
 * Runs an opposed check between the consumer's character and its target, in which the two
 * CheckResults are compared and the character wins when its result's IsWin against the target's
 * returns true. Validation adds target and event-type rules on top of the base checks. Once the
 * base class has collected both results it calls ShowResult, which stores the character's hit
 * value, plays phrases and sounds, and writes the log and window text from the local viewer's
 * side.
 */
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Utility;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;
using System;

namespace QuestNotesCommon.Command.Check
{
	public class BattleCheck : CheckBase
	{
		public BattleCheck( CheckCommandConsumerBase consumer ) : base( consumer )
		{
		}

		public override bool Validate( EventInvoker invoker )
		{
			if( !base.Validate( invoker ) )
			{
				return false;
			}

			if( this.Consumer.TargetCharacter == null )
			{
				MasterUtility.AddLog( "判定の対象が見つかりません。", CommandLogType.Error );
				return false;
			}

			// Outside a Board invoker the check is allowed only when IsRequireProxy holds for the
			// target; any other target makes validation fail here.
			if( invoker.InvokerType != EventInvokerType.Board && !CharacterUtility.IsRequireProxy( this.Consumer.TargetCharacter.Id ) )
			{
				MasterUtility.AddLog( "プレイヤー同士のチェックは全員イベント内で行う必要があります。", CommandLogType.Error );
				return false;
			}

			// Validation fails only when neither side can check, so one knocked-out or absent
			// participant alone does not stop it.
			if( !this.CanCheck( this.Consumer.Character ) && !this.CanCheck( this.Consumer.TargetCharacter ) )
			{
				MasterUtility.AddLog( "参加者がチェックをすることができません。", CommandLogType.Error );
				return false;
			}

			return true;
		}

		/// <summary>
		/// There are always exactly two attendees, the acting character and then the target, so the
		/// base class shows the result after the second result arrives.
		/// </summary>
		protected override IEnumerable<Character> GetAttendCharacters()
		{
			yield return this.Consumer.Character;
			yield return this.Consumer.TargetCharacter;
		}

		public override bool GetResult()
		{
			//ユーザーデータとターゲット側をそれぞれ取り出します
			CheckResult checkResult = this.CheckResultList.Where( p => p.CharacterId == this.Consumer.Character.Id ).First();
			// First throws if either side's result is missing, so GetResult is only valid once
			// both results are in CheckResultList.
			CheckResult checkResultTarget = this.CheckResultList.Where( p => p.CharacterId == this.Consumer.TargetCharacter.Id ).First();

			return checkResult.IsWin( checkResultTarget );
		}

		public override string GetResultText( bool isSucceed )
		{
			if( isSucceed )
			{
				return "判定に勝利しました";
			}

			return "判定に敗北しました";
		}

		protected override void ShowResult()
		{
			//ユーザーデータとターゲット側をそれぞれ取り出します
			CheckResult checkResult = this.CheckResultList.Where( p => p.CharacterId == this.Consumer.Character.Id ).First();
			CheckResult checkResultTarget = this.CheckResultList.Where( p => p.CharacterId == this.Consumer.TargetCharacter.Id ).First();

			this.BroadcastWillUse( this.Consumer.WillCount );
			// The stored variable is the acting character's hit value, not the win or loss.
			this.SetVariableResult( checkResult.HitValue );
			this.ShowTalkPhrase( checkResult.CharacterId, this.GetResult() );
			// Each side gets the opposite phrase: the character's phrase follows the win, the
			// target's follows its negation.
			this.ShowTalkPhrase( checkResultTarget.CharacterId, !this.GetResult() );

			UserDataManager.SoundManager.PlaySystemSound( "Sound/dice.mp3" );

			// When the local operating character is the target, success is inverted and the two
			// results are swapped, so the text and window show the check from that viewer's side.
			// For example, if the character wins, a local target sees the defeat text with its own
			// result listed first.
			if( checkResultTarget.CharacterId != UserDataManager.OperateContext.GetCharacter().Id )
			{
				this.SetContent( this.GetResult(), checkResult, checkResultTarget );
				this.Consumer.CheckWindow.ShowResult( checkResult, checkResultTarget );
			}
			else
			{
				this.SetContent( !this.GetResult(), checkResultTarget, checkResult );
				this.Consumer.CheckWindow.ShowResult( checkResultTarget, checkResult );
			}
		}

		/// <summary>
		/// Only the first matching case in this order sets the prefix: own critical, opposing
		/// critical, own fumble, opposing fumble. If both sides roll critical, only the own
		/// critical is shown. Sounds follow the viewer, so an opposing fumble plays the critical
		/// sound and an opposing critical plays the fumble sound.
		/// </summary>
		private void SetContent( bool isSuccess, CheckResult result, CheckResult resultTarget = null )
		{
			if( result.HitResult == HitResult.Critical )
			{
				UserDataManager.SoundManager.PlaySystemSound( "Sound/critical.mp3" );
				this.Consumer.Content = "クリティカル！" + System.Environment.NewLine;
			}
			else if( resultTarget != null && resultTarget.HitResult == HitResult.Critical )
			{
				UserDataManager.SoundManager.PlaySystemSound( "Sound/fumble.mp3" );
				this.Consumer.Content = "相手がクリティカルしました" + System.Environment.NewLine;
			}
			else if( result.HitResult == HitResult.Fumble )
			{
				UserDataManager.SoundManager.PlaySystemSound( "Sound/fumble.mp3" );
				this.Consumer.Content = "ファンブル！" + System.Environment.NewLine;
			}
			else if( resultTarget != null && resultTarget.HitResult == HitResult.Fumble )
			{
				UserDataManager.SoundManager.PlaySystemSound( "Sound/critical.mp3" );
				this.Consumer.Content = "相手がファンブルしました" + System.Environment.NewLine;
			}

			// The win or loss text follows any prefix set above.
			this.Consumer.Content += this.GetResultText( isSuccess );

			UserDataManager.MainView.LogView.AddMessage( this.Consumer.Content );

			Character character = DataContainerManager.CharacterContainer.Get( result.CharacterId );
			string resultMessage = String.Format( "{0}の達成値： {1}{2}", character.Name, result.HitValue, result.ToExpression() );
			UserDataManager.MainView.LogView.AddMessage( resultMessage );

			Character targetCharacter = DataContainerManager.CharacterContainer.Get( resultTarget.CharacterId );
			string resultTargetMessage = String.Format( "{0}の達成値： {1}{2}", targetCharacter.Name, resultTarget.HitValue, resultTarget.ToExpression() );
			UserDataManager.MainView.LogView.AddMessage( resultTargetMessage );

			// Content ends with the result text followed by both hit-value lines, in the same
			// order they were logged.
			this.Consumer.Content += System.Environment.NewLine + resultMessage + System.Environment.NewLine + resultTargetMessage;

			this.SetNotifyType( isSuccess );
		}
	}
}
