/*
 * Coordinates a party or board event between this client and the notifier client that holds the
 * event. A non-notifier calls Sync to get a pending outer task; Receive, End, Clear or Failed
 * later complete it. The inner task is the local run of the event, TaskUtility.True when there is
 * nothing left to run, or null on failure, clear or no event. SendEventPosition and Restore make
 * the notifier resend its sync message.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Event {
	public class EventSyncer {

		public EventInvoker EventInvoker { get; set; }

		/// <summary>
		/// A completed source means no sync is in progress; a new pending one is created only by
		/// SyncBoard or SyncParty.
		/// </summary>
		private TaskCompletionSource<Task<bool>> _watingTask;

		public event EventHandler HasWaitingChanged;
		protected virtual void OnHasWaitingChanged() {
			HasWaitingChanged?.Invoke( this, new EventArgs() );
		}

		public event EventHandler SyncFailed;
		protected virtual void OnSyncFailed() {
			SyncFailed?.Invoke( this, new EventArgs() );
		}

		public event EventHandler<Extend.EventArgs<Task<bool>>> Synced;
		protected virtual void OnSynced( Task<bool> task ) {
			Synced?.Invoke( this, new Extend.EventArgs<Task<bool>>( task ) );
		}

		public bool IsWaiting {
			get {
				return !_watingTask.Task.IsCompleted;
			}
		}

		private bool _hasWaitingCharacter;

		public bool HasWaitingCharacter {
			get { return _hasWaitingCharacter; }
			set {
				_hasWaitingCharacter = value;
				OnHasWaitingChanged();
			}
		}

		public EventSyncer() {
			_watingTask = new TaskCompletionSource<Task<bool>>();
			// Completed at once so IsWaiting starts false.
			_watingTask.SetResult( TaskUtility.True );
		}

		public void SendEventPosition( string characterId ) {
			// A client already waiting for sync data is the receiving side and does not request
			// another resend.
			if ( IsWaiting ) {
				return;
			}
			if ( EventInvoker != null ) {
				var invoker = EventInvoker.GetBaseInvoker();
				// Party events react only to characters in the same party; board events react to
				// any character.
				if ( invoker.InvokerType == EventInvokerType.Party ) {
					if ( UserDataManager.Character.IsSamePartyWith( characterId ) ) {
						UserDataManager.MainView.LogView.AddMessage( "パーティーイベント同期中。" );
						HasWaitingCharacter = true;
						if ( UserDataManager.IsPartyEventNotifier ) {
							EventInvoker.SendSyncMessage();
						}
					}
				} else if ( invoker.InvokerType == EventInvokerType.Board ) {
					UserDataManager.MainView.LogView.AddMessage( "ボードイベント同期中。" );
					HasWaitingCharacter = true;
					if ( UserDataManager.IsBoardEventNotifier ) {
						EventInvoker.SendSyncMessage();
					}
				}
			}
		}

		public void Clear() {
			HasWaitingCharacter = false;
			// TrySetResult leaves an already completed source unchanged, and otherwise releases a
			// waiter with a null inner task.
			_watingTask.TrySetResult( null );
		}

		public Task<Task<bool>> Sync() {
			// Board is checked before party, so when both have an invoked event the board sync is
			// chosen.
			if ( UserDataManager.Character.Board.IsInvokedEvent ) {
				return SyncBoard();
			} else if ( UserDataManager.Character.Party != null && UserDataManager.Character.Party.IsInvokedEvent ) {
				return SyncParty();
			} else {
				return TaskUtility.AsTask<Task<bool>>( null );
			}
		}

		public bool CanSync() {
			if ( UserDataManager.Character.Board.IsInvokedEvent ) {
				return true;
			} else if ( UserDataManager.Character.Party != null && UserDataManager.Character.Party.IsInvokedEvent ) {
				return true;
			}
			return false;
		}

		public void End() {
			UserDataManager.MainView.LogView.AddMessage( "イベントは既に終了しました。" );
			HasWaitingCharacter = false;
			OnSynced( TaskUtility.True );
			// Synced is raised before the waiting task completes, so its handlers run before the
			// awaiting code resumes.
			_watingTask.TrySetResult( TaskUtility.True );
		}

		public void Receive( string eventData ) {
			// The waiting flag is cleared even when no sync is pending.
			HasWaitingCharacter = false;
			if ( !IsWaiting ) {
				return;
			}
			// With no local EventInvoker, the payload is deserialized and run here, and its task
			// becomes the inner result; a payload that fails to deserialize ends the event through
			// Failed.
			if ( EventInvoker == null ) {
				var e = SerializeUtility.Deserialize<EventInvoker>( eventData );
				if ( e != null ) {
					UserDataManager.MainView.LogView.AddMessage( "イベント同期が完了しました。" );
					var task = UserDataManager.EventManager.Invoke( e );
					OnSynced( task );
					_watingTask.TrySetResult( task );
				} else {
					Failed();
				}
			} else {
				UserDataManager.MainView.LogView.AddMessage( "イベント同期が完了しました。" );
				_watingTask.TrySetResult( TaskUtility.True );
			}
		}

		private Task<Task<bool>> SyncParty() {
			// A notifier is the sending side, so a request for it to sync here ends the event as a
			// failure.
			if ( UserDataManager.IsPartyEventNotifier ) {
				Failed();
				return TaskUtility.AsTask<Task<bool>>( null );
			} else {
				_watingTask = new TaskCompletionSource<Task<bool>>();
				UserDataManager.MainView.LogView.AddMessage( "パーティーイベント同期を開始しました。" );
				return _watingTask.Task;
			}
		}

		public void Restore() {
			if ( !CanSync() ) {
				return;
			}
			// Waiting without an invoker means no data arrived, so the event is ended; otherwise
			// pending characters get a fresh sync message.
			if ( IsWaiting && EventInvoker == null ) {
				Failed();
			} else if ( HasWaitingCharacter ) {
				EventInvoker.SendSyncMessage();
			}
		}

		private void SendEventEndMessage( EventInvokerType type ) {
			var im = new Message.EventInvokeMessage();
			im.InvokeMessageType = EventInvokeMessageType.End;
			im.TargetCharacterId = UserDataManager.Character.Id;
			im.InvokerType = type;
			UserDataManager.QuestNotesClient.SendMessage( im, false );
		}

		private Task<Task<bool>> SyncBoard() {
			if ( UserDataManager.IsBoardEventNotifier ) {
				Failed();
				return TaskUtility.AsTask<Task<bool>>( null );
			} else {
				_watingTask = new TaskCompletionSource<Task<bool>>();
				UserDataManager.MainView.LogView.AddMessage( "ボードイベント同期を開始しました。" );
				return _watingTask.Task;
			}
		}

		public void Failed() {
			UserDataManager.MainView.LogView.AddMessage( "イベント同期に失敗しました。" );
			// Both party and board events can be ended in one call: each has its context id
			// cleared and an End message sent.
			if ( UserDataManager.Character.Party != null && UserDataManager.Character.Party.IsInvokedEvent ) {
				UserDataManager.Character.Party.EventContextId = null;
				SendEventEndMessage( EventInvokerType.Party );
			}
			if ( UserDataManager.Character.Board.IsInvokedEvent ) {
				UserDataManager.Character.Board.EventContextId = null;
				SendEventEndMessage( EventInvokerType.Board );
			}
			OnSyncFailed();
			_watingTask.TrySetResult( null );
		}
	}
}
