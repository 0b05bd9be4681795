/*
 * Provides the shared flow for a check command: collecting one CheckResult per attending
 * character, syncing results between clients and showing the outcome once every attendee has one.
 * Results arrive three ways. CheckStart rolls after a two-second delay for attendees that need a
 * proxy, SendCheck rolls for the locally operated character with its will bonus, and NotifyMessage
 * takes results received from other clients. All three pass through AddResult, which counts
 * results against the subclass's attendee list and calls ShowResult when the counts match. Check
 * instead rolls for all attendees at once and returns the outcome directly.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Command.Check
{
	public abstract class CheckBase
	{
		protected CheckCommandConsumerBase Consumer;
		/// <summary>
		/// On the message path this holds at most one result per character, because NotifyMessage
		/// drops character ids that are already present.
		/// </summary>
		public List<CheckResult> CheckResultList { get; set; }

		/// <summary>
		/// Yields party results (or the own character's) in party order first, then the remaining
		/// results in list order, so characters outside the party come last.
		/// </summary>
		public IEnumerable<CheckResult> GetOrderedResultList()
		{
			foreach( string id in UserDataManager.Character.GetPartyCharactersOrOwn().Select( p => p.Id ).ToList() )
			{
				CheckResult checkResult = this.CheckResultList.Where( p => p.CharacterId == id ).FirstOrDefault();
				if( checkResult != null )
				{
					yield return checkResult;
				}
			}

			foreach( CheckResult checkResult in this.CheckResultList.Where( p => !UserDataManager.Character.GetPartyCharactersOrOwn().Select( character => character.Id ).ToList().Contains( p.CharacterId ) ) )
			{
				yield return checkResult;
			}
		}

		protected abstract void ShowResult();
		protected abstract IEnumerable<Character> GetAttendCharacters();

		public abstract bool GetResult();

		public CheckBase( CheckCommandConsumerBase consumer )
		{
			this.Consumer = consumer;
			this.CheckResultList = new List<CheckResult>();
		}

		protected void SetNotifyType( bool isSuccess )
		{
			if( isSuccess )
			{
				this.Consumer.NotifyType = NotifyWindowType.Info;
			}
			else
			{
				this.Consumer.NotifyType = NotifyWindowType.Error;
			}
		}

		public virtual bool Validate( EventInvoker invoker )
		{
			if( this.Consumer.Character == null )
			{
				MasterUtility.AddLog( "キャラクターが見つかりません。", CommandLogType.Error );
				return false;
			}

			if( invoker.IsOperatableStopped( this.Consumer.Character.Id ) )
			{
				MasterUtility.AddLog( "操作キャラクターを自分以外のプレイヤーキャラクターへ指定できるのは全員イベントのみです。", CommandLogType.Error );
				return false;
			}

			return true;
		}

		protected bool CanCheck( Character character )
		{
			return !character.IsKnockedOut() && character.IsAttendScene();
		}

		public virtual void CheckStart()
		{
			// Clients whose invoker is not in the notify role do no proxy rolls at all.
			if( !this.Consumer.Invoker.IsInNotifyRole() )
			{
				return;
			}

			// Proxy rolling waits two seconds and then continues on the dispatcher.
			UserDataManager.AsyncContext.Delay( TimeSpan.FromMilliseconds( 2000 ) ).ContinueWithOnDispatcher( p =>
			{
				//参加者のキャラクターのうちユーザーの所有しないキャラクターに対しては自動でチェックをして内部で結果を処理する
				foreach( Character character in this.GetAttendCharacters().Where( p2 => CharacterUtility.IsRequireProxy( p2.Id ) ) )
				{
					CheckResult checkResult = this.CreateCheckResult( character );
					this.SendCheckMessage( character, checkResult );
					this.AddResult( checkResult );
				}
			} );
		}

		private void AddResult( CheckResult checkResult )
		{
			// The lock keeps the add and the count comparison together, so results arriving at the
			// same time are counted one after another against the attendee total.
			lock( this )
			{
				this.CheckResultList.Add( checkResult );
				// GetAttendCharacters is queried again here, so the target count follows the
				// current attendee list. For example, in a two-person battle the second result
				// triggers ShowResult and clears every attendee's wait flag.
				if( this.CheckResultList.Count == this.GetAttendCharacters().Count() )
				{
					foreach( Character character in this.GetAttendCharacters() )
					{
						character.IsWaitSync = false;
					}
					this.ShowResult();
				}
				else
				{
					// On partial progress, the character whose result just arrived is marked as
					// waiting for sync.
					Character character = DataContainerManager.CharacterContainer.Get( checkResult.CharacterId );
					if( character != null )
					{
						character.IsWaitSync = true;
					}
				}
			}
		}

		public void SendCheckMessage( Character character, CheckResult checkResult )
		{
			//全員イベントのみ通信を行うのでパーソナルは除く
			if( this.Consumer.Invoker.InvokerType == EventInvokerType.Personal )
			{
				return;
			}

			BroadcastType broadcastType = BroadcastType.Board;
			// Party invokers broadcast to the party; every other non-personal invoker broadcasts
			// to the board.
			if( this.Consumer.Invoker.InvokerType == EventInvokerType.Party )
			{
				broadcastType = BroadcastType.Party;
			}

			CheckMessage checkMessage = new CheckMessage();
			checkMessage.Target = character.Id;
			checkMessage.CommandId = this.Consumer.Command.Id;
			checkMessage.CheckResult = checkResult;
			checkMessage.BroadcastType = broadcastType;

			UserDataManager.QuestNotesClient.SendMessage( checkMessage, false );
		}

		/// <summary>
		/// Rolls for every attendee in one pass, appends the results and decides the outcome
		/// without sending messages or calling ShowResult.
		/// </summary>
		public bool Check()
		{
			IEnumerable<CheckResult> checkResultList = this.GetAttendCharacters().Select( p => this.CreateCheckResult( p ) );
			this.CheckResultList.AddRange( checkResultList );

			return this.GetResult();
		}

		public void SendCheck()
		{
			// Does nothing unless the locally operated character is one of the attendees.
			if( this.IsOperatable() )
			{
				CheckResult checkResult = this.CreateCheckResult( UserDataManager.OperateContext.GetCharacter(), this.Consumer.WillCount );
				this.SendCheckMessage( UserDataManager.OperateContext.GetCharacter(), checkResult );
				this.AddResult( checkResult );
			}
		}

		protected void BroadcastWillUse( int willCount )
		{
			// Zero will means nothing is spent; any other count is applied as a single UseWill
			// effect on the operated character.
			if( willCount != 0 )
			{
				EffectData willEffectData = new EffectData();
				willEffectData.ActualType = EffectType.UseWill;
				willEffectData.ClientEffectType = EffectType.UseWill;
				willEffectData.IsVisibleEffectText = false;
				willEffectData.TargetCharacterId = UserDataManager.OperateContext.GetCharacter().Id;
				willEffectData.ValueInt = willCount;

				List<EffectData> effectDataList = new List<EffectData>();
				effectDataList.Add( willEffectData );
				
				ActionData.Create( UserDataManager.OperateContext.GetCharacter().Id, Model.Board.Location.NoLocation, effectDataList ).Invoke();
			}
		}

		/// <summary>
		/// Skill level 1 gives 3, level 2 gives 6, and level 3 or higher is capped at 10.
		/// </summary>
		private int GetCheckBonus( int skillLevel )
		{
			if( skillLevel <= 2 )
			{
				return skillLevel * 3;
			}

			return 10;
		}

		public CheckResult CreateCheckResult( Character character, int willCount = 0 )
		{
			Statuses statuses = this.Consumer.Command.RefferedStatus;
			// The target of an opposed check rolls on the opponent status instead of the command's
			// main one.
			if( this.Consumer.TargetCharacter == character )
			{
				statuses = this.Consumer.Command.OpponentRefferedStatus;
			}
			CheckResult checkResult = CheckResult.Create( character.Id, statuses );
			int level = character.GetSkillLevel( this.Consumer.ReplacedSkillId );
			if( level != 0 )
			{
				checkResult.HitValue += this.GetCheckBonus( level );
			}
			// The handicap applies to every roller except the target.
			if( this.Consumer.TargetCharacter != character )
			{
				checkResult.HitValue += this.Consumer.Handicap;
			}
			// Each point of will adds a die fixed at 6. For example, skill level 2, handicap 1 and
			// will 2 add 6 + 1 + 12 to HitValue, and HitDices gains two 6s.
			if( willCount != 0 )
			{
				IEnumerable<int> hitDices = Enumerable.Repeat( 6, willCount );
				checkResult.HitDices.AddRange( hitDices );
				checkResult.HitValue += hitDices.Sum();
			}
			
			return checkResult;
		}

		public virtual string GetResultText( bool isSucceed )
		{
			if( isSucceed )
			{
				return "判定に成功しました";
			}

			return "判定に失敗しました";
		}

		protected void SetVariableResult( int value )
		{
			// With no result variable set, nothing is stored.
			if( !string.IsNullOrEmpty( ( string )this.Consumer.Command.ResultVariableId ) )
			{
				string id = this.Consumer.Command.ResultVariableId.GetActualId( this.Consumer.Invoker );
				UserDataManager.VariableManager.SetAndSave( id, value.ToString(), this.Consumer.Invoker );
			}
		}
		
		protected void ShowTalkPhrase( string characterId, bool isSccess )
		{
			Character character = DataContainerManager.CharacterContainer.Get( characterId );

			if( isSccess )
			{
				character.TalkPhrase( PhraseType.CheckSuccess, true );
			}
			else
			{
				character.TalkPhrase( PhraseType.CheckFailure, true );
			}
		}

		public void NotifyMessage( CheckMessage checkMessage )
		{
			//送信されたメッセージで誰の結果の更新かを判断する
			if( this.CheckResultList.Any( p => p.CharacterId == checkMessage.CheckResult.CharacterId ) )
			{
				// A repeated message for a character whose result is already recorded is ignored,
				// so that character is never counted twice.
				return;
			}
			this.AddResult( checkMessage.CheckResult );
		}

		public bool IsOperatable()
		{
			// Compares ids against the attendee list as it is computed at the moment of the call.
			return this.GetAttendCharacters().Any( p => p.Id == UserDataManager.OperateContext.GetCharacter().Id );
		}
	}
}
