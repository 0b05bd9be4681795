/*
 * Runs a group check in which every eligible participant rolls, and the outcome is decided across
 * all results against the consumer's target value. Eligible participants are recomputed from the
 * current scene or party on each call and filtered by CanCheck. The base class shows the result
 * once the number of results reaches that count. ShowResult saves the succeeded or failed
 * character ids into a collection variable, plays a phrase for each character and opens the party
 * result window.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Command.Check
{
	public class BoardCheck : CheckBase
	{
		public BoardCheck( CheckCommandConsumerBase consumer ) : base( consumer )
		{
		}
		
		public override bool Validate( EventInvoker invoker )
		{
			if( !base.Validate( invoker ) )
			{
				return false;
			}

			// Personal invokers are rejected here; Board and Party invokers continue.
			if( invoker.InvokerType == EventInvokerType.Personal )
			{
				MasterUtility.AddLog( "全員チェックは全員イベント内で行う必要があります。", CommandLogType.Error );
				return false;
			}

			if( !this.GetAttendCharacters().Any() )
			{
				MasterUtility.AddLog( "参加者がチェックをすることができません。", CommandLogType.Error );
				return false;
			}

			return true;
		}

		protected override IEnumerable<Character> GetAttendCharacters()
		{
			// Board invokers draw from scene attendees who are original characters or party
			// members; other invokers use the party, or the own character.
			if( this.Consumer.Invoker.InvokerType == EventInvokerType.Board )
			{
				return UserDataManager.Scene.GetAttendCharacters( false ).Where( p => p.IsOriginal || p.IsPartyMember ).Where( p => this.CanCheck( p ) );
			}
			else
			{
				return UserDataManager.Character.GetPartyCharactersOrOwn().Where( p => this.CanCheck( p ) );
			}
		}

		public override bool GetResult()
		{
			// When all members are required, one failure fails the whole check; otherwise one
			// success is enough.
			if( this.Consumer.Command.RequiresAllMembersToSucceed )
			{
				return this.CheckResultList.All( p => p.IsSuccess( this.Consumer.ReplacedTargetValue ) );
			}

			return this.CheckResultList.Any( p => p.IsSuccess( this.Consumer.ReplacedTargetValue ) );
		}

		protected override void ShowResult()
		{
			this.BroadcastWillUse( this.Consumer.WillCount );
			this.SetVariableResult();
			foreach( CheckResult checkResult in this.CheckResultList )
			{
				this.ShowTalkPhrase( checkResult.CharacterId, checkResult.IsSuccess( this.Consumer.ReplacedTargetValue ) );
			}
			this.SetNotifyType( this.GetResult() );

			UserDataManager.SoundManager.PlaySystemSound( "Sound/dice.mp3" );

			this.Consumer.CheckWindow.ShowResultParty();
		}

		private void SetVariableResult()
		{
			if( !string.IsNullOrEmpty( ( string )this.Consumer.Command.ResultVariableId ) )
			{
				string id = this.Consumer.Command.ResultVariableId.GetActualId( this.Consumer.Invoker );

				// The flag picks which side is saved: failed ids when it is set, succeeded ids
				// otherwise. Either list may be empty.
				if( this.Consumer.Command.SavesFailedCharactersId )
				{
					List<string> ids = this.CheckResultList.Where( p => !p.IsSuccess( this.Consumer.ReplacedTargetValue ) ).Select( p => p.CharacterId ).ToList();
					UserDataManager.VariableManager.SetCollection( id, ids );
				}
				else
				{
					List<string> ids = this.CheckResultList.Where( p => p.IsSuccess( this.Consumer.ReplacedTargetValue ) ).Select( p => p.CharacterId ).ToList();
					UserDataManager.VariableManager.SetCollection( id, ids );
				}
			}
		}
	}
}
