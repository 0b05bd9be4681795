/*
 * Runs one event's command list one command at a time. Invoke loads the character scenario, the
 * event data and a preparation wait in parallel. Start then settles the invoker type and either
 * announces a new shared context, handing control to EventManager.InterruptBy, or starts RunLoop.
 * RunLoop moves Index through EventData.CommandList, resolving each command to a consumer and
 * advancing in the continuation of that command's task. Child invokers share the cancel and
 * suspend task sources with their ancestors, and child events also share the parent's variable
 * container. When a child ends it may move its parent on, and most state changes are made under
 * _eventLocker.
 */
using QuestNotesCommon.Command;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Event
{
	[global::Bridge.Reflectable]
	public class EventInvoker
	{
		/// <summary>
		/// Non-null while a cancel is pending. RunLoop sees it, stops and completes it. It is only
		/// stored on the top invoker, because CancelTask forwards up the chain.
		/// </summary>
		private TaskCompletionSource<bool> _cancelTask;
		/// <summary>
		/// Non-null while a suspension is pending. Like _cancelTask, it is only stored on the top
		/// invoker of the chain.
		/// </summary>
		private TaskCompletionSource<bool> _suspendlTask;
		/// <summary>
		/// Completed by OnEnded with the event's success. Invoke replaces it once it has completed,
		/// so the same invoker can run again.
		/// </summary>
		private TaskCompletionSource<bool> _eventTask;
		/// <summary>
		/// Created lazily by VariableContainer and not used by child events.
		/// </summary>
		private VariableContainer<LocalVariable> _variableContainer;

		/// <summary>
		/// Walks up ParentInvoker, so the whole chain reads and writes one shared cancel source
		/// held by the top invoker.
		/// </summary>
		public TaskCompletionSource<bool> CancelTask
		{
			get
			{
				if (ParentInvoker != null)
				{
					return ParentInvoker.CancelTask;
				}
				return _cancelTask;
			}
			set
			{
				if (ParentInvoker != null)
				{
					ParentInvoker.CancelTask = value;
				}
				else
				{
					_cancelTask = value;
				}
			}
		}

		public TaskCompletionSource<bool> SuspendTask
		{
			get
			{
				if (ParentInvoker != null)
				{
					return ParentInvoker.SuspendTask;
				}
				return _suspendlTask;
			}
			set
			{
				if (ParentInvoker != null)
				{
					ParentInvoker.SuspendTask = value;
				}
				else
				{
					_suspendlTask = value;
				}
			}
		}
		// Derivado ------------------------

		public string ContextId { get; set; }

		/// <summary>
		/// Only the context root's counter is incremented, via GetContextRootInvoker in RunLoop.
		/// GetNewContextId folds it into derived context IDs.
		/// </summary>
		public int CommandInvokedCount { get; set; }

		[XmlIgnore]
		public string InvokedFrom { get; set; }

		/// <summary>
		/// Set by SendInvokeMessage. Once it is true, RefreshContextId returns early, so this
		/// instance sends no second invoke message there.
		/// </summary>
		public bool IsInvokeNotified { get; set; }

		public CommandContextBase CommandContext { get; set; }

		/// <summary>
		/// The parameterless constructor runs first, so its fresh GUID is overwritten by the
		/// parent's ContextId. Index stays 0 and EventIdOrUrl is not copied.
		/// </summary>
		public EventInvoker(EventInvoker baseinvoker) : this()
		{
			ScenarioId = baseinvoker.ScenarioId;
			InvokerCharacterId = baseinvoker.InvokerCharacterId;
			ParentInvoker = baseinvoker;
			IsBackground = baseinvoker.IsBackground;
			ActorCharacterId = baseinvoker.ActorCharacterId;
			ReturnValueVariableId = baseinvoker.ReturnValueVariableId;
			Argument = baseinvoker.Argument;
			ContextId = baseinvoker.ContextId;
		}

		/// <summary>
		/// Starts true and turns false on the first failing command, on Break or on cancel. Once it
		/// is false, SetCommand yields no command and the loop ends.
		/// </summary>
		private bool _eventResult = true;
		private object _eventLocker = new object();

		public EventInvoker()
		{
			// With an operated character, the actor and invoker IDs come from it. InvokerType
			// starts as Inherit and is resolved in Start.
			Index = 0;

			if (UserDataManager.Character != null)
			{
				ActorCharacterId = UserDataManager.OperateContext.GetCharacter().Id;
				InvokerCharacterId = UserDataManager.OperateContext.GetCharacter().Id;
			}

			if (UserDataManager.ScenarioData != null)
			{
				ScenarioId = UserDataManager.ScenarioData.Id;
			}

			InvokerType = EventInvokerType.Inherit;
			// BoardEvent

			LocalVariables = new ObservableCollection<LocalVariable>();

			_eventTask = new TaskCompletionSource<bool>();
			ContextId = Guid.NewGuid().ToString();
			CommandInvokedCount = 0;
		}

		/// <summary>
		/// For contexts other than scene end and round, this completes at once with true.
		/// </summary>
		private Task<bool> Prepare()
		{
			// 画像や動画のみが表示されていてコマンドが詰まっている時があるので
			// シナリオ終了と周回終了のみ妥当性チェック
			if (ContextId == BoardEventIgnitionType.SceneEnd.ToString() ||
				ContextId == BoardEventIgnitionType.Round.ToString())
			{
				return UserDataManager.ActionManager.ShowingQueue.WhenAll();
			}
			return TaskUtility.True;
		}

		/// <summary>
		/// Setting Index to the command count makes the next SetCommand find nothing. The jump is
		/// repeated up through consecutive child-event parents.
		/// </summary>
		public void Continue()
		{
			Index = EventData.CommandList.Count;

			if (IsChildEvent && ParentInvoker != null && ParentInvoker.IsChildEvent)
			{
				ParentInvoker.Continue();
			}
		}

		// Record ------------------------

		[XmlIgnore]
		public CommandConsumerBase CurrentCommandConsumer { get; private set; }

		[XmlIgnore]
		public CommandBase CurrentCommand { get; private set; }

		/// <summary>
		/// Returns true only when the character needs no proxy, is not the operated character, and
		/// the invoker is not Board.
		/// </summary>
		public bool IsOperatableStopped(string characterId)
		{
			// メインイベントのかき乱し不可。
			if (CharacterUtility.IsRequireProxy(characterId))
			{
				return false;
			}
			if (UserDataManager.OperateContext.GetCharacter().Id == characterId)
			{
				return false;
			}
			if (InvokerType == EventInvokerType.Board)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A command is wrapped in a sync command only when every check passes: not Personal,
		/// progress notification needed for a user operation, the command is ISyncRequiredCommand,
		/// the current command is not already a sync command, and the context is not a synced
		/// context for this same command ID.
		/// </summary>
		private bool IsRequreSyncCommand(CommandBase command)
		{
			// 派生コンテキストIDの場合は再開だったり小休止入りなので同期しない。
			if (InvokerType == EventInvokerType.Personal)
			{
				return false;
			}

			if (!IsRequireProgressNotify(true))
			{
				return false;
			}

			if (!(command is ISyncRequiredCommand))
			{
				return false;
			}

			if (CurrentCommand is EventSyncCommand)
			{
				return false;
			}

			if (CommandContext is SyncedCommandContext && (CommandContext as SyncedCommandContext).CommandId == command.Id)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Turns Index into CurrentCommand and its consumer. Both become null when the result is
		/// false, when there is no data, or when Index is past the end, and RunLoop reads that as
		/// the end of the event.
		/// </summary>
		private void SetCommand()
		{
			if (!_eventResult || EventData == null || EventData.CommandList.Count <= Index)
			{
				CurrentCommand = null;
				CurrentCommandConsumer = null;
				return;
			}

			var command = EventData.CommandList[Index];

			if (IsRequreSyncCommand(command))
			{
				// For example, command "c1" becomes an EventSyncCommand with Id "c1sync" and
				// SyncId "c1", marked as generated.
				command = new EventSyncCommand() { Id = command.Id + "sync", Type = EventSyncType.Board, SyncId = command.Id, IsGenerated = true };
			}

			// 同じコマンドだったらInvokeContextのリセットはしない。
			if (CurrentCommand != null && CurrentCommand != command)
			{
				CommandContext = null;
			}
			CurrentCommand = command;

			CurrentCommandConsumer = ConsumerContainer.Get<CommandConsumerBase, CommandBase>(CurrentCommand);
		}

		/// <summary>
		/// An Inherit type is resolved in order: the event data's own non-Inherit type, then the
		/// parent's type and background flag, then Personal. Any other type is left unchanged.
		/// </summary>
		private void SetInheritInvokerType()
		{
			if (InvokerType == EventInvokerType.Inherit)
			{
				if (EventData != null && EventData.InvokerType != EventInvokerType.Inherit)
				{
					InvokerType = EventData.InvokerType;
					return;
				}
				else if (ParentInvoker != null)
				{
					InvokerType = ParentInvoker.InvokerType;
					IsBackground = ParentInvoker.IsBackground;
					return;
				}
				InvokerType = EventInvokerType.Personal;
			}
		}

		/// <summary>
		/// Climbs while the parent has the same InvokerType. A Board root with a Board child
		/// returns the root, but a Personal child of a Board parent returns itself.
		/// </summary>
		public EventInvoker GetContextRootInvoker()
		{
			if (ParentInvoker != null && ParentInvoker.InvokerType == InvokerType)
			{
				return ParentInvoker.GetContextRootInvoker();
			}
			return this;
		}

		/// <summary>
		/// For example, ContextId "abc", Index 3 and a root count of 12 give "abc3___12".
		/// </summary>
		private string GetNewContextId()
		{
			// Indexだけだと子イベントの処理が終わった時点と同じIDになり別のイベントとして認識されるので親イベントのコマンド呼び出し回数を付ける。
			return ContextId + Index.ToString() + "___" + (GetContextRootInvoker().CommandInvokedCount.ToString());
		}

		/// <summary>
		/// Returns true only when a foreground Party or Board invoker opens a new context of its
		/// type and records it on the party or board. Background ones announce the context but
		/// return false and keep running locally.
		/// </summary>
		private bool RefreshContextId()
		{
			// ノーティファイされている場合は動かさない。
			if (IsInvokeNotified)
			{
				return false;
			}

			// ブランクはスルー
			if (string.IsNullOrEmpty(EventIdOrUrl))
			{
				return false;
			}

			if (InvokerType == EventInvokerType.Personal && ParentInvoker != null && ParentInvoker.InvokerType != EventInvokerType.Personal)
			{
				// A Personal invoker under a non-Personal parent gets a fresh GUID rather than
				// sharing the parent's context.
				ContextId = Guid.NewGuid().ToString();
			}

			if (InvokerType == EventInvokerType.Party && IsParentEmptyOrDifferentType())
			{
				// Without a party, nothing is sent and the method falls through to false.
				if (UserDataManager.Character.Party != null)
				{
					if (ParentInvoker != null)
					{
						ContextId = GetNewContextId();
					}

					SendInvokeMessage();

					if (IsBackground == false)
					{
						UserDataManager.Character.Party.EventContextId = ContextId;
						return true;
					}
				}
			}
			else if (InvokerType == EventInvokerType.Board && IsParentEmptyOrDifferentType())
			{
				if (ParentInvoker != null)
				{
					ContextId = GetNewContextId();
				}

				SendInvokeMessage();

				if (IsBackground == false)
				{
					UserDataManager.Character.Board.EventContextId = ContextId;
					return true;
				}
			}

			return false;
		}

		private void SendInvokeMessage()
		{
			var message = CreateEventInvokeMessage();
			UserDataManager.QuestNotesClient.SendMessage(message, false);
			IsInvokeNotified = true;
		}

		public EventInvokeMessage CreateEventInvokeMessage(string target = null)
		{
			return new EventInvokeMessage
			{
				InvokerCharacterId = InvokerCharacterId,
				InvokeMessageType = EventInvokeMessageType.Invoke,
				InvokerType = InvokerType,
				Event = EventIdOrUrl,
				TargetCharacterId = target,
				Return = ReturnValueVariableId,
				Argument = Argument,
				IsBackground = IsBackground,
				ContextId = ContextId
			};
		}

		/// <summary>
		/// Resolves the type, then either defers to EventManager or starts stepping commands.
		/// </summary>
		private void Start()
		{
			SetInheritInvokerType();

			// test
			if (InvokerType == EventInvokerType.Party)
			{
				// From here on this invoker runs as Board, so Party branches elsewhere do not
				// apply to it after Start.
				InvokerType = EventInvokerType.Board;
			}

			if (RefreshContextId())
			{
				// Returning here means this call never starts RunLoop for the invoker.
				UserDataManager.EventManager.InterruptBy(this);
				return;
			}

			UserDataManager.EventManager.OnStart(this);

			if (InvokerType == EventInvokerType.Board)
			{
				// 始まった後ロードした際、キャラクターマネージャによるロードが終わる前に処理が終わりステータスが正常な状態になっていないときがあるので、キャラクターマネージャによるロード完了後にRunLoopする。
				UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll().ContinueWithHandled((p) =>
				{
					RunLoop();
				});
			}
			else
			{
				// Non-Board invokers start stepping through AsyncContext without waiting for
				// character loading.
				UserDataManager.AsyncContext.InvokeHandled(delegate
				{
					RunLoop();
				});
			}
		}

		/// <summary>
		/// Clearing CancelTask on a child clears the shared one on the top invoker. A false
		/// combined load result ends the event with failure on the dispatcher. The returned task
		/// completes in OnEnded.
		/// </summary>
		public Task<bool> Invoke()
		{
			if (_eventTask.Task.IsCompleted)
			{
				_eventTask = new TaskCompletionSource<bool>();
				CancelTask = null;
			}

			UserDataManager.EventManager.OnProcess(this);

			var loadingTask = LoadCharacterScenario();
			var loadEvent = LoadEventData();
			var loadPreparation = Prepare();

			var loadResult = UserDataManager.AsyncContext.WhenAll(loadingTask, loadEvent, loadPreparation).WithBoardPin();

			loadResult.ContinueWithHandled(a =>
			{
				if (a.Result == false)
				{
					UserDataManager.AsyncContext.DispatcherBeginInvoke(()=>
					{
						OnEnded(false);
					} );
					return;
				}
				Start();
			} );

			return _eventTask.Task;
		}


		/// <summary>
		/// Uses the locally held scenario when there is one, otherwise requests it from the client.
		/// </summary>
		private Task<CharacterScenario> LoadCharacterScenario()
		{
			CharacterScenario scenario = DataContainerManager.CharacterScenarioContainer.GetByScenarioId(ScenarioId);

			if (scenario == null)
			{
				return UserDataManager.QuestNotesClient.GetCharacterScenarioTaskAsync(UserDataManager.UserToken, ScenarioId, false);
			}
			else
			{
				return scenario.AsTask();
			}
		}

		/// <summary>
		/// Board uses the board operator, and Party uses the party operator when a party exists.
		/// Every other case, including Party without a party, falls back to the operated character.
		/// </summary>
		public string GetDefaultOperator()
		{
			if (InvokerType == EventInvokerType.Board)
			{
				return UserDataManager.Character.Board.OperatorId;
			}
			else if (InvokerType == EventInvokerType.Party)
			{
				if (UserDataManager.Character.Party != null)
				{
					return UserDataManager.Character.Party.OperatorId;
				}
			}
			return UserDataManager.OperateContext.GetCharacter().Id;
		}

		private void RunLoop()
		{
			// If the command is not allowed, this already-true task is kept, so the loop just
			// moves past that command.
			Task<bool> task = TaskUtility.True;

			lock (_eventLocker)
			{
				SetCommand();

				// A pending cancel marks failure, empties every index up the chain and completes
				// the cancel source. OnEnded is left to Cancel or Interrupt.
				if (CancelTask != null)
				{
					_eventResult = false;
					MoveIndexToEnd();
					CancelTask.TrySetResult(true);
					return;
				}
				else if (CurrentCommand == null)
				{
					UserDataManager.AsyncContext.DispatcherBeginInvoke(delegate
					{
						OnEnded(_eventResult);
					});
					return;
				}

				UserDataManager.EventManager.OnProcess(this);

				if (IsAllowInvoke(CurrentCommand))
				{
					task = RunCommand();
				}
				else
				{
					MasterUtility.AddLog("現在このコマンドは利用できません", CommandLogType.Error);
				}
			}

			// Each step schedules the next through this continuation, so exactly one command of
			// this invoker runs at a time.
			task.ContinueWithHandled((p) =>
			{
				// キャンセルされるかもしれないので、ロックする。
				lock (_eventLocker)
				{
					// A suspension stops here without advancing Index, and Resume decides later
					// whether to advance.
					if (SuspendTask != null)
					{
						SuspendTask.TrySetResult(true);
						return;
					}

					// Only the first false result is kept, and later successes cannot restore it.
					if (_eventResult)
					{
						_eventResult = task.Result;
					}
					Index++;
					// ルートを検索して加算する
					GetContextRootInvoker().CommandInvokedCount++;
				}
				RunLoop();
			});
		}

		/// <summary>
		/// Serializes the chain from GetBaseInvoker and sends it as an EventPosition character
		/// message.
		/// </summary>
		public void SendSyncMessage()
		{
			lock (_eventLocker)
			{
				var current = GetBaseInvoker();

				var position = SerializeUtility.Serialize(current);

				var serialized = new CharacterDataMessage();
				serialized.Value = position;
				serialized.Type = CharacterDataType.EventPosition;
				UserDataManager.QuestNotesClient.SendMessage(serialized, false);
			}
		}

		/// <summary>
		/// The first pass flushes variable collections for every non-child invoker up to the top,
		/// because child events use the parent's container. The second pass climbs past Personal
		/// invokers: a Board root with Personal child and Personal grandchild returns the root.
		/// </summary>
		public EventInvoker GetBaseInvoker()
		{
			var eventInvoker = this;

			// syncするのは最上層のイベントからなので
			while (eventInvoker.ParentInvoker != null)
			{

				if (!eventInvoker.IsChildEvent)
				{
					eventInvoker.VariableContainer.SerializeCollectionData();
				}
				eventInvoker = eventInvoker.ParentInvoker;
			}
			eventInvoker.VariableContainer.SerializeCollectionData();

			eventInvoker = this;
			while (eventInvoker.ParentInvoker != null &&
				eventInvoker.InvokerType == EventInvokerType.Personal
				)
			{
				eventInvoker = eventInvoker.ParentInvoker;
			}
			return eventInvoker;
		}

		/// <summary>
		/// The returned task completes when RunLoop's continuation sees the suspension after the
		/// current command's task finishes.
		/// </summary>
		public Task Suspend()
		{
			SuspendTask = new TaskCompletionSource<bool>();

			BreakCommandAsync(CurrentCommandConsumer);

			return SuspendTask.Task;
		}

		/// <summary>
		/// A command implementing ICommandRequireOperation is not skipped, so it runs again. Other
		/// commands are passed over.
		/// </summary>
		public void Resume()
		{
			// さすがに判定が甘い
			if (CurrentCommand is ICommandRequireOperation == false)
			{
				Index++;
			}
			SuspendTask = null;

			RunLoop();
		}

		/// <summary>
		/// Main means foreground and acted by the operated character.
		/// </summary>
		public bool IsMainEvent()
		{
			return IsBackground == false && IsProxy == false;
		}

		/// <summary>
		/// TrySetResult makes a repeated end call leave the first result in place.
		/// </summary>
		private void OnEnded(bool isSuccess)
		{
			UserDataManager.EventManager.OnEnd(this, isSuccess);

			if (ParentInvoker != null)
			{
				SetReturnValue();

				// The parent is advanced and resumed here only on success and only when it has no
				// current consumer.
				if (ParentInvoker.CurrentCommandConsumer == null && isSuccess)
				{
					ParentInvoker.Index++;
					UserDataManager.AsyncContext.InvokeHandled(ParentInvoker.RunLoop);
				}
			}

			_eventTask.TrySetResult(isSuccess);
		}

		/// <summary>
		/// An empty ReturnValue leaves the parent's variable untouched.
		/// </summary>
		public void SetReturnValue()
		{
			if (ParentInvoker != null && !string.IsNullOrEmpty(ReturnValueVariableId) && !string.IsNullOrEmpty(ReturnValue))
			{
				UserDataManager.VariableManager.Set(ReturnValueVariableId, ReturnValue, ParentInvoker);
			}
		}

		/// <summary>
		/// True means this invoker opens a new context of its own type.
		/// </summary>
		public bool IsParentEmptyOrDifferentType()
		{
			if (ParentInvoker == null)
			{
				return true;
			}
			return ParentInvoker.InvokerType != InvokerType;
		}

		// Undelete -------------------
		// スコープによる重複チェック、条件式

		public EventInvoker ParentInvoker { get; set; }

		public Task<bool> EventTask
		{
			get { return _eventTask.Task; }
		}

		public ObservableCollection<LocalVariable> LocalVariables { get; set; }

		[XmlIgnore]
		public VariableContainer<LocalVariable> VariableContainer
		{
			// Child events recurse to the first non-child ancestor's container. Others bind a new
			// local container to LocalVariables on first access.
			get
			{
				if (IsChildEvent == true)
				{
					return ParentInvoker.VariableContainer;
				}

				if (_variableContainer == null)
				{
					_variableContainer = new LocalVariableContainer() { EvnetInvoker = this };
					_variableContainer.VariableType = VariableType.Local;
					_variableContainer.VariableSource = LocalVariables;
				}

				return _variableContainer;
			}
		}


		/// <summary>
		/// The consumer's Prepare runs first. If the consumer's task has already completed, that
		/// task is reused instead of invoking again.
		/// </summary>
		private Task<bool> RunCommand()
		{
			var consumer = CurrentCommandConsumer;

			return consumer.Prepare(this).ContinueWithHandled((p) =>
			{
				lock (_eventLocker)
				{
					if (consumer.Task.IsCompleted)
					{
						// EventSyncCommandでRunLoopするときConsumer.Taskがnullになることがあるため対応。
						return consumer.Task;
					}
					Task<bool> task = null;

					if (IsInvokedAsBackground())
					{
						task = consumer.InvokeAsBackground(this);
					}
					else
					{
						task = consumer.Invoke(this);
						// Progress is applied only for foreground invocations.
						ApplyProgressIfExist(consumer);
					}
					return task;
				}
			}).AsSequence();
		}

		/// <summary>
		/// Async consumers apply progress after their InvokingTask, others on the next dispatcher
		/// turn. Both read CurrentCommandConsumer when the callback runs, not the argument.
		/// </summary>
		private void ApplyProgressIfExist(CommandConsumerBase commandConsumer)
		{
			if (commandConsumer is IAsyncCommandConsumer)
			{
				(commandConsumer as IAsyncCommandConsumer).InvokingTask.ContinueWithOnDispatcher((p) =>
				{
					UserDataManager.EventManager.ApplyEventProgressQueue(CurrentCommandConsumer);
				});
			}
			else
			{
				UserDataManager.AsyncContext.DispatcherBeginInvoke(delegate
				{
					UserDataManager.EventManager.ApplyEventProgressQueue(CurrentCommandConsumer);
				});
			}
		}

		/// <summary>
		/// Non-main events always run in the background. Main events do so only in Skip mode and
		/// only for commands that need no operation.
		/// </summary>
		private bool IsInvokedAsBackground()
		{
			if (IsMainEvent() == false)
			{
				return true;
			}

			if (CurrentCommand is ICommandRequireOperation == false &&
				UserDataManager.EventManager.EventProcessMode == EventProcessMode.Skip)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// A null consumer is ignored. Async consumers are broken after their InvokingTask, others
		/// on the dispatcher.
		/// </summary>
		private void BreakCommandAsync(CommandConsumerBase commandConsumer)
		{
			if (commandConsumer == null)
			{
				return;
			}

			if (commandConsumer is IAsyncCommandConsumer)
			{
				(commandConsumer as IAsyncCommandConsumer).InvokingTask.ContinueWithOnDispatcher((p) =>
				{
					commandConsumer.Break();
				});
			}
			else
			{
				UserDataManager.AsyncContext.DispatcherBeginInvoke(delegate
				{
					commandConsumer.Break();
				});
			}
		}

		/// <summary>
		/// 現在のコマンドを中断し、次のコマンドを呼び出す。
		/// </summary>
		/// <returns></returns>
		public Task Break()
		{
			// 残りイベント処理
			MoveIndexToEnd();

			// The failure flag is set before SetCommand, so SetCommand clears the current command
			// and consumer.
			lock (_eventLocker)
			{
				// Consumerの中でするとCancelしないときがある。
				_eventResult = false;

				BreakCommandAsync(CurrentCommandConsumer);

				// 呼び出しをないことにする。
				SetCommand();
			}

			// Unlike GetContextRootInvoker, this climbs every parent whatever its type and returns
			// the top invoker's task.
			EventInvoker root = this;

			while (root.ParentInvoker != null)
			{
				root = root.ParentInvoker;
			}

			return root.EventTask;
		}

		/// <summary>
		/// Leaves this invoker and every ancestor with event data at its command count, so none has
		/// commands left. The lock taken is this instance's.
		/// </summary>
		private void MoveIndexToEnd()
		{
			for (EventInvoker invoker = this; invoker != null; invoker = invoker.ParentInvoker)
			{
				if (invoker.EventData != null)
				{
					lock (_eventLocker)
					{
						invoker.Index = invoker.EventData.CommandList.Count;
					}
				}
			}
		}

		/// <summary>
		/// Forwards the progress only when it matches the current consumer, and reports whether it
		/// did.
		/// </summary>
		public bool CallNext(EventProgress progress)
		{
			lock (_eventLocker)
			{
				if (progress.IsMatch(CurrentCommandConsumer))
				{
					CurrentCommandConsumer.CallNext(progress);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// When a cancel is already pending anywhere in the chain, its task is returned instead of
		/// starting another. The task completes when RunLoop next runs and sees the source.
		/// </summary>
		private Task<bool> CancelCommand()
		{
			var tempTask = new TaskCompletionSource<bool>();

			lock (_eventLocker)
			{
				if (CancelTask != null)
				{
					return CancelTask.Task;
				}

				CancelTask = tempTask;

				BreakCommandAsync(CurrentCommandConsumer);
			}

			return tempTask.Task;
		}

		public void UpdateEventProcess()
		{
			lock (_eventLocker)
			{
				// Lets the running consumer react to a change of EventProcessMode.
				if (CurrentCommandConsumer != null)
				{
					CurrentCommandConsumer.OnChangedProcessMode();
				}
			}
		}

		/// <summary>
		/// イベント実行中のキャラクターID。イベント単位で呼び出す時点でそのイベントの実行中キャラクターを決める際に提供
		/// イベント内コマンドのアクション（強制リロードなど）を実行するキャラクター。外伝の場合は操作キャラクター
		/// BoardEvent以外はコンテキストから取得できるので不要
		/// </summary>
		[XmlIgnore]
		public string ActorCharacterId { get; set; }

		[XmlIgnore]
		public EventData EventData { get; set; }

		/// <summary>
		/// True when there is no operated character or the actor is someone else.
		/// </summary>
		[XmlIgnore]
		public bool IsProxy
		{
			get
			{
				if (UserDataManager.Character == null)
				{
					return true;
				}
				return ActorCharacterId != UserDataManager.OperateContext.GetCharacter().Id;
			}
		}

		[XmlIgnore]
		public bool IsBackground { get; set; }

		/// <summary>
		/// イベントの中身だけを指定してEventInvokerを生成できるように。
		/// 後々超拡張できるかも。
		/// </summary>
		public string EventSource { get; set; }

		/// <summary>
		/// Position of the next command in EventData.CommandList, where equal to the count means
		/// finished.
		/// </summary>
		public int Index { get; set; }

		public string ScenarioId { get; set; }

		public string InvokerCharacterId { get; set; }

		public EventInvokerType InvokerType { get; set; }

		public string EventIdOrUrl { get; set; }

		public bool IsChildEvent { get; set; }

		public string Argument { get; set; }

		public string ReturnValueVariableId { get; set; }


		public string ReturnValue { get; set; }

		private bool IsOwnScenarioEventInvoker()
		{
			return ScenarioId == UserDataManager.ScenarioData.Id;
		}

		#region -- EventData --

		/// <summary>
		/// The parent's data is loaded first, recursively. Sources are then tried in order:
		/// existing data, inline EventSource, the parent's child events, an http URL, and the
		/// current scenario's events when ScenarioId matches. Failing all of these, an empty event
		/// is used, which ends at once with success.
		/// </summary>
		private Task<bool> LoadEventData()
		{
			if (ParentInvoker != null && ParentInvoker.EventData == null)
			{
				return ParentInvoker.LoadEventData().ContinueWithHandled((p) =>
				{
					return LoadEventData();
				}).AsSequence();
			}

			if (EventData != null)
			{
				return TaskUtility.True;
			}

			if (!string.IsNullOrEmpty(EventSource))
			{
				var temp = SerializeUtility.Deserialize<EventData>(EventSource);
				EventData = temp;
				return TaskUtility.True;
			}

			// InvokeParentゥRにAwaitしている。
			if (!string.IsNullOrEmpty(EventIdOrUrl))
			{
				if (ParentInvoker != null && ParentInvoker.EventData != null)
				{
					var childEventData = ParentInvoker.EventData.ChildEvent.Find(EventIdOrUrl);

					if (childEventData != null)
					{
						// Marking a child event makes it share the parent's variable container.
						IsChildEvent = true;
						EventData = childEventData;
						return TaskUtility.True;
					}
				}

				// URLはWebから取る。
				if (EventIdOrUrl.StartsWith("http"))
				{
					return LoadEvenFromWebAsync();
				}

				// ScenarioDataがない時はだめ
				if (UserDataManager.ScenarioData != null && UserDataManager.ScenarioData.Id == ScenarioId)
				{
					var eventSource = UserDataManager.EventManager.GetEventData(EventIdOrUrl);
					if (eventSource != null)
					{
						EventData = eventSource;
						return TaskUtility.True;
					}
				}
			}

			// イベントがない時は空っぽを作る
			EventData = new EventData();
			return TaskUtility.True;
		}

		/// <summary>
		/// Always completes with true. A deserialize failure or empty result gives an empty event
		/// plus a log message rather than a failed load.
		/// </summary>
		private Task<bool> LoadEvenFromWebAsync()
		{
			var webClient = DependencyUtility.Current.CreateWebClient();

			// URLの場合は直接読みに行く
			var taskSource = new TaskCompletionSource<bool>();

			webClient.DownloadTaskAsync(EventIdOrUrl).ContinueWithHandled((p) =>
			{
				EventData temp = null;
				try
				{
					temp = SerializeUtility.Deserialize<EventData>(p.Result);
				}
				catch (Exception)
				{
					temp = null;
				}

				if (temp != null)
				{
					EventData = temp;
				}
				else
				{
					EventData = new EventData();
					UserDataManager.AsyncContext.DispatcherBeginInvoke(delegate
					{
						UserDataManager.MainView.LogView.AddMessage("イベントが読み込めません。");
					});
				}

				taskSource.SetResult(true);
			});

			return taskSource.Task;
		}

		#endregion

		#region -- RunCommand --

		/// <summary>
		/// Without scenario data no command is allowed. A scenario whose master ID is "questnotes"
		/// allows every command, and otherwise the command's CommandInvokerType decides.
		/// </summary>
		private bool IsAllowInvoke(CommandBase command)
		{
			if (UserDataManager.ScenarioData != null)
			{
				CharacterScenario currentCharacterScenario = DataContainerManager.CharacterScenarioContainer.GetCurrentCharacterScenario();
				if (currentCharacterScenario != null && currentCharacterScenario.Scenario.MasterId == "questnotes")
				{
					// モジュールは参加していなくても実行可能にする。
					return true;
				}
				else if (command.CommandInvokerType == CommandInvokeType.OwnWithQuest && IsOwnScenarioEventInvoker() && UserDataManager.IsInQuest())
				{
					return true;
				}
				else if (command.CommandInvokerType == CommandInvokeType.Own && IsOwnScenarioEventInvoker())
				{
					return true;
				}
				else if ((IsOwnScenarioEventInvoker() || UserDataManager.IsActiveScene == false) && command.CommandInvokerType == CommandInvokeType.Compact)
				{
					return true;
				}
				else if (command.CommandInvokerType == CommandInvokeType.None)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The operated actor always runs its own commands. For a proxy-required actor, the notify
		/// role of current, or the board-notifier flag, decides.
		/// </summary>
		public bool IsRequiredToRunByOwn(EventInvoker current)
		{
			var actorCharacterId = ActorCharacterId;

			if (actorCharacterId == UserDataManager.OperateContext.GetCharacter().Id)
			{
				return true;
			}

			if (current != null)
			{
				return CharacterUtility.IsRequireProxy(actorCharacterId) && current.IsInNotifyRole();
			}
			return CharacterUtility.IsRequireProxy(actorCharacterId) && UserDataManager.IsBoardEventNotifier;
		}

		/// <summary>
		/// Cancels this event, then invokes the new one. Its result, passed into tempTaskSource,
		/// becomes this event's end result through the other overload.
		/// </summary>
		public void Interrupt(EventInvoker invoker)
		{
			var tempTaskSource = new TaskCompletionSource<bool>();

			Interrupt(tempTaskSource.Task).ContinueWithOnDispatcher((taskResult) =>
			{
				UserDataManager.MainView.LogView.AddMessage("別のイベントが呼び出されため、実行中のイベントが中断されました。");
				UserDataManager.EventManager.Invoke(invoker).PassThrough(tempTaskSource);
			});
		}

		/// <summary>
		/// Returns the cancel task. This invoker ends with the interruptee's result once that task
		/// completes.
		/// </summary>
		public Task Interrupt(Task<bool> interrupteeTask)
		{
			var cancelTask = CancelCommand();

			interrupteeTask.ContinueWithOnDispatcher((p) =>
			{
				CancelTask = null;
				OnEnded(p.Result);
			});
			return cancelTask;
		}

		/// <summary>
		/// Once the cancel has been observed, the source is cleared and the event ends as
		/// successful.
		/// </summary>
		public void Cancel()
		{
			CancelCommand().ContinueWithOnDispatcher((result) =>
			{
				CancelTask = null;
				// 終了と失敗なのでTrue
				OnEnded(true);
			});
		}

		/// <summary>
		/// Outside a user operation, the notify role is required first. Party then needs another
		/// player in the party, and Board needs one too or a board not isolated by party.
		/// </summary>
		public bool IsRequireProgressNotify(bool byUserOperation = false)
		{
			if (!byUserOperation && !IsInNotifyRole())
			{
				return false;
			}
			else if (InvokerType == EventInvokerType.Party && UserDataManager.Scene.HasOtherPlayerCharacterOnParty())
			{
				return true;
			}
			else if (InvokerType == EventInvokerType.Board &&
				(UserDataManager.Scene.HasOtherPlayerCharacterOnParty() || !UserDataManager.BoardData.IsIsolatedByParty))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Personal invokers are always in the notify role. Board and Party need the matching
		/// notifier flag.
		/// </summary>
		public bool IsInNotifyRole()
		{
			if (InvokerType == EventInvokerType.Board && UserDataManager.IsBoardEventNotifier)
			{
				return true;
			}
			else if (InvokerType == EventInvokerType.Party && UserDataManager.IsPartyEventNotifier)
			{
				return true;
			}
			else if (InvokerType == EventInvokerType.Personal)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds one case to IsInNotifyRole: a Board event whose board operator is outside this
		/// character's party counts when this client is the party notifier.
		/// </summary>
		public bool IsInNotifyRoleForParty()
		{

			if (InvokerType == EventInvokerType.Board && UserDataManager.IsBoardEventNotifier)
			{
				return true;
			}
			else if (InvokerType == EventInvokerType.Board &&
				UserDataManager.Character.IsSamePartyWith(UserDataManager.Character.Board.OperatorId) == false &&
				 UserDataManager.IsPartyEventNotifier)
			{
				return true;
			}
			else if (InvokerType == EventInvokerType.Party && UserDataManager.IsPartyEventNotifier)
			{
				return true;
			}
			else if (InvokerType == EventInvokerType.Personal)
			{
				return true;
			}

			return false;
		}

		public bool IsRequireEndNotify { get; set; }

		#endregion
	}
}
