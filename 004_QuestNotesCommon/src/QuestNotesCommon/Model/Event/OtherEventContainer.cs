/*
 * Tracks events that other characters run on the board, one completion source per invoker, matched
 * by actor character id and event id. CreateEventTask and End can arrive in either order. An End
 * with no pending task is queued with its return value, and a later CreateEventTask consumes it
 * and completes at once. Restore reruns pending invokers through the event manager, and Clear
 * completes all pending tasks with false. One lock guards both collections.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Event {
	public class OtherEventContainer {

		/// <summary>
		/// Pending tasks; each is removed when End or a Restore run completes it, or by Clear.
		/// </summary>
		private HashSet<EventTaskCompletionSource> _boardCharacterEventTasks;
		/// <summary>
		/// End calls that arrived before their task was created; each is consumed by at most one
		/// CreateEventTask.
		/// </summary>
		private List<EventTaskQueue> _endEventReserverList;

		private object _proxyEventLocker = new object();

		private class EventTaskQueue {
			public string CharacterId { get; }
			public string EventId { get; }
			public string ReturnValue { get; }
			public EventTaskQueue( string characterId, string eventId, string returnValue ) {
				CharacterId = characterId;
				EventId = eventId;
				ReturnValue = returnValue;
			}
		}

		private class EventTaskCompletionSource : TaskCompletionSource<bool> {
			public EventInvoker EventInvoker { get; }
			public EventTaskCompletionSource( EventInvoker invoker ) {
				EventInvoker = invoker;
			}
		}

		public OtherEventContainer() {
			_endEventReserverList = new List<EventTaskQueue>();
			_boardCharacterEventTasks = new HashSet<EventTaskCompletionSource>();
		}

		public bool HasEventTask( string characterId ) {
			lock ( _proxyEventLocker ) {
				return _boardCharacterEventTasks.Where( p => p.EventInvoker.ActorCharacterId == characterId ).Any();
			}
		}

		public Task<bool> CreateEventTask( EventInvoker invoker ) {
			lock ( _proxyEventLocker ) {
				// The first queued End for the same actor and event is applied, so duplicates are
				// consumed one per task.
				var q = _endEventReserverList.Where( p => p.CharacterId == invoker.ActorCharacterId && p.EventId == invoker.EventIdOrUrl ).FirstOrDefault();
				var task = new EventTaskCompletionSource( invoker );
				if ( q != null ) {
					task.EventInvoker.ReturnValue = q.ReturnValue;
					task.EventInvoker.SetReturnValue();
					task.TrySetResult( true );
					_endEventReserverList.Remove( q );
				} else {
					_boardCharacterEventTasks.Add( task );
				}
				return task.Task;
			}
		}

		public void Restore( string characterId ) {
			lock ( _proxyEventLocker ) {
				foreach ( var task in _boardCharacterEventTasks.Where( p => p.EventInvoker.ActorCharacterId == characterId ) ) {
					Restore( task );
				}
			}
		}

		public void RestoreAll() {
			lock ( _proxyEventLocker ) {
				foreach ( var task in _boardCharacterEventTasks ) {
					Restore( task );
				}
			}
		}

		private void Restore( EventTaskCompletionSource task ) {
			UserDataManager.EventManager.Invoke( task.EventInvoker ).ContinueWithHandled( p => {
				lock ( _proxyEventLocker ) {
					_boardCharacterEventTasks.Remove( task );
				}
				// The task is removed under the lock, and then it receives the result of the rerun
				// event.
				task.SetResult( p.Result );
			} );
		}

		public void End( string characterId ) {
			lock ( _proxyEventLocker ) {
				// A snapshot is needed because matching tasks are removed from the set inside the
				// loop; each completes with true.
				foreach ( var kvp in _boardCharacterEventTasks.Where( p => p.EventInvoker.ActorCharacterId == characterId ).ToList() ) {
					_boardCharacterEventTasks.Remove( kvp );
					kvp.TrySetResult( true );
				}
			}
		}

		public void End( string characterId, string eventId, string returnValue ) {
			lock ( _proxyEventLocker ) {
				var tcs = _boardCharacterEventTasks.Where( p => p.EventInvoker.ActorCharacterId == characterId && p.EventInvoker.EventIdOrUrl == eventId ).LastOrDefault();
				if ( tcs != null ) {
					tcs.EventInvoker.ReturnValue = returnValue;
					tcs.EventInvoker.SetReturnValue();
					_boardCharacterEventTasks.Remove( tcs );
					tcs.TrySetResult( true );
				} else {
					// Queued for a later CreateEventTask with the same actor and event id.
					_endEventReserverList.Add( new EventTaskQueue( characterId, eventId, returnValue ) );
				}
			}
		}

		public void Clear() {
			lock ( _proxyEventLocker ) {
				foreach ( var task in _boardCharacterEventTasks ) {
					// False marks a cleared task, unlike End, which completes with true.
					task.TrySetResult( false );
				}
				_endEventReserverList.Clear();
				_boardCharacterEventTasks.Clear();
			}
		}
	}
}
