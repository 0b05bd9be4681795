/*
 * Represents one piece on the quest board: a character, an item or a plain object, with its
 * serialized event ids, colour, trigger, type and location, plus the runtime state used to draw,
 * select and walk it. Walking is a loop of single steps: Move or MoveByEffect stores a
 * MoveContext, MoveNext takes one step and schedules OnMovingCompleted, which runs enter events
 * and calls MoveNext again until CanMove refuses and OnFinish completes the walk task. Two task
 * sources share this state: _taskMoving covers the whole walk and _taskUnitMoving covers the
 * current step. When MoveMonitor reports that another client must drive this piece, Move, Jump,
 * Stop and MoveByEffect hand the request to it instead of moving locally. Visibility is recomputed
 * from the bound character's scene attendance and stealth condition whenever that character or its
 * player raises the relevant property change.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity
{
	[DataContract(IsReference = true), XmlInclude(typeof(TipObject))]
	public class BoardObject :  StructuralObjectBase, IEntity, ISerializedCloneable
	{

		const string FollowingAIPrefix = "follow:";

		[IgnoreDataMember, XmlIgnore]
		public bool IsVisible
		{
			get;
			set;
		}

		[IgnoreDataMember, XmlIgnore]
		public MoveContext MoveContext { get; private set; }

		[IgnoreDataMember, XmlIgnore]
		public Follow Follow
		{
			get;
			set;
		}

		EventHandler _visibleChanged;
		public event EventHandler VisibleChanged
		{
			add
			{
				_visibleChanged += value;
			}
			remove
			{
				_visibleChanged -= value;
			}
		}

		public void OnDelete()
		{
			this.TargetLocation = null;
		}


		/// <summary>
		/// Decides IsVisible. With no bound character the piece is always visible; with no local
		/// user character the current value is kept. A stealthy attending character stays visible
		/// only to its own party and to a master user. VisibleChanged is raised only when the value
		/// actually flips.
		/// </summary>
		public void UpdateVisibleChange()
		{
			if (this.Character == null)
			{
				this.IsVisible = true;
				return;
			}

			if (UserDataManager.Character == null)
			{
				return;
			}

			bool isVisible = this.Character.IsAttendScene();

			if (isVisible && this.Character.HasCondition(ConditionType.Stealth))
			{
				TutorialUtility.ShowTutorial(TutorialType.ConditionStealth);

				// ステルスでパーティメンバでもなく、マスターでもない場合は表示しない。
				if (!this.Character.IsSamePartyWith(UserDataManager.Character.Id) && !UserDataManager.Character.CharacterBase.IsMaster())
				{
					isVisible = false;
				}
			}

			if (this.IsVisible != isVisible)
			{
				this.IsVisible = isVisible;
				if (this._visibleChanged != null)
				{
					this._visibleChanged(this, new EventArgs());
				}
			}
		}

		bool _isSubscribed = false;
		/// <summary>
		/// Removing each handler before adding it keeps exactly one subscription, so calling Init
		/// again from OnShowing does not stack duplicate handlers.
		/// </summary>
		private void SubscribeVisibleChange()
		{
			if (this.Character == null)
			{
				return;
			}

			this.Character.PropertyChanged -= this.Character_PropertyChanged;
			this.Character.PropertyChanged += this.Character_PropertyChanged;

			var player = this.Character.CharacterBase.PlayerCharacter;
			if (player != null)
			{
				player.PropertyChanged -= this.Player_PropertyChanged;
				player.PropertyChanged += this.Player_PropertyChanged;
			}

		}
		private void Player_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only the original character reacts to its player's NavigateRequest change; copies
			// ignore it.
			if (this.Character.IsOriginal && e.IsPropertyOf(Capitalize.With("NavigateRequest")))
			{
				this.UpdateVisibleChange();
			}
		}

		private void Character_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.IsPropertyOf(Capitalize.With("IsVisible")))
			{
				this.UpdateVisibleChange();
			}
		}

		/// <summary>
		/// Interrupted-step waiters pushed by Move while a step is still animating;
		/// OnMovingCompleted pops one instead of continuing the normal walk.
		/// </summary>
		private Stack<TaskCompletionSource<bool>> _overwritingMovingTaskStack;

		private string EventIdField;

		private string EnterEventIdField;

		private string RoundEventIdField;

		private string ColorField;

		private string StatusChangeEventIdField;

		/// <summary>
		/// Event ids start as empty strings rather than null, then Init runs while Character is
		/// still null, so UpdateVisibleChange leaves the piece visible.
		/// </summary>
		public BoardObject()
		{
			this.IsVisible = true;
			this.StatusChangeEventId = "";
			this.EnterEventId = "";
			this.EventId = "";
			this.Id = "";
			this.RoundEventId = "";
			this.ObjectType = Entity.ObjectType.NonPlayer;
			this.Init();
		}

		/// <summary>
		/// Both task sources are created already completed, so IsMoving starts false and Stop can
		/// return a finished task before any move. Also runs again from OnShowing.
		/// </summary>
		public void Init()
		{
			this.UpdateVisibleChange();
			this.SubscribeVisibleChange();
			this._overwritingMovingTaskStack = new Stack<TaskCompletionSource<bool>>();
			this._taskMoving = new System.Threading.Tasks.TaskCompletionSource<bool>();
			this._taskMoving.SetResult(true);
			this._taskUnitMoving = new System.Threading.Tasks.TaskCompletionSource<bool>();
			this._taskUnitMoving.SetResult(true);
			this.Follow = new Follow(this);
		}

		//ID
		[DataMember]
		public string Id { get; set; }

		//クリックイベント
		[DataMember, Header("クリックイベント"), Description("隣接してクリックした際に呼び出すイベントを指定します。")]
		public string EventId
		{
			get
			{
				return this.EventIdField;
			}
			set
			{
				// The comparison is by reference, so a different string instance with the same
				// text still counts as a change and raises the notification.
				if (!object.ReferenceEquals(this.EventIdField, value))
				{
					this.EventIdField = value;
					this.RaisePropertyChanged(Capitalize.With("EventId"));
				}
			}
		}
		[DataMember]
		public int Type { get; set; }
		[DataMember, Header("エンターイベント"), Description("オブジェクトに触れた際に呼び出すイベントを指定します。")]
		//エンターイベント
		public string EnterEventId
		{
			get
			{
				return this.EnterEventIdField;
			}
			set
			{
				if (!object.ReferenceEquals(this.EnterEventIdField, value))
				{
					this.EnterEventIdField = value;
					this.RaisePropertyChanged(Capitalize.With("EnterEventId"));
				}
			}
		}

		/// <summary>
		/// Stops locally without bridging to another client, then drops follow state and both event
		/// ids.
		/// </summary>
		public void Clear()
		{
			this.Stop(false);
			this.Follow.Clear();
			this.EnterEventId = null;
			this.EventId = null;
		}


		//ラウンドイベント
		[DataMember, Header("ラウンドイベント"), Description("ラウンド毎に呼び出すイベントを指定します。")]
		public string RoundEventId
		{
			get
			{
				return this.RoundEventIdField;
			}
			set
			{
				if (!object.ReferenceEquals(this.RoundEventIdField, value))
				{
					this.RoundEventIdField = value;
					this.RaisePropertyChanged(Capitalize.With("RoundEventId"));
				}
			}
		}

		//色
		[DataMember, Header("色"), Description("オブジェクトの色を設定します。")]
		public string Color
		{
			get
			{
				return this.ColorField;
			}
			set
			{
				if (!object.ReferenceEquals(this.ColorField, value))
				{
					this.ColorField = value;
					this.RaisePropertyChanged(Capitalize.With("Color"));
				}
			}
		}



		//ステータスイベント
		[DataMember, Header("ステータスイベント"), Description("ステータスが変化したときに呼び出すイベントを指定します。")]
		public string StatusChangeEventId
		{
			get
			{
				return this.StatusChangeEventIdField;
			}
			set
			{
				if (!object.ReferenceEquals(this.StatusChangeEventIdField, value))
				{
					this.StatusChangeEventIdField = value;
					this.RaisePropertyChanged(Capitalize.With("StatusChangeEventId"));
				}
			}
		}

		[DataMember, XmlIgnore]
		public string CharacterId
		{
			get;
			set;
		}

		[XmlIgnore, IgnoreDataMember]
		public virtual Character Character
		{
			get;
			set;
		}

		[DataMember]
		public string TriggerSource
		{
			get;
			set;
		}

		[IgnoreDataMember, XmlIgnore, Header("トリガー"), Description("表示の切り替えの条件を指定します。")]
		public TriggerBase Trigger
		{
			get
			{
				// Deserializes TriggerSource lazily on first read and caches it. If
				// deserialization yields null, TriggerSource is cleared so later reads return null
				// without trying again.
				if(this._trigger!=null)
				{
					return this._trigger;
				}
				else if(!string.IsNullOrEmpty(this.TriggerSource))
				{
					this._trigger = SerializeUtility.Deserialize<TriggerBase>(this.TriggerSource);
					if (this._trigger == null)
					{
						this.TriggerSource = null;
					}
					return this._trigger;
				}

				return null;
			}
			set
			{
				// Writing re-serializes the trigger so TriggerSource, the serialized member, stays
				// in step with the cached object.
				this.TriggerSource = SerializeUtility.Serialize(value);
				this._trigger = value;
			}
		}

		TriggerBase _trigger;

		IDetailData _detailData;

		[IgnoreDataMember, XmlIgnore]
		public IDetailData DetailData
		{
			get
			{
				return this._detailData;
			}
			set
			{
				this._detailData = value;
			}
		}

		//オブジェクトの種類
		[XmlIgnore,Header("種類"), Description("オブジェクトの種類を選択します。"), IgnoreDataMember]
		public ObjectType ObjectType
		{
			get
			{
				return this.Type.ToEnum<ObjectType>();
			}
			set
			{
				this.Type = (int)value;
			}
		}
		/// <summary>
		/// Items are picked up, otherwise the click event runs, otherwise a knocked-out attending
		/// character gets the knockout action. Only the event branch returns a task; every other
		/// path, including doing nothing, returns null, so callers must check for null.
		/// </summary>
		public Task<bool> RunAction()
		{
			if (this.ObjectType == Entity.ObjectType.Item)
			{
				this.PickItem();
			}
			else if (!string.IsNullOrEmpty(this.EventId))
			{
				return this.InvokeEvent(null, false);
			}
			else if (this.Character != null && this.Character.IsKnockedOut() && this.Character.IsAttendScene())
			{
				this.RunKnockoutedAction();
			}

			return null;
		}

		[XmlIgnore, IgnoreDataMember]
		public Location? TargetLocation
		{
			get;
			set;
		}

		void RunKnockoutedAction()
		{
			// Own or party characters: a coma condition only logs a message; otherwise, while
			// exploring (Round is -1), a FirstAid action from the operating character targets this
			// character at its location.
			if (this.Character.IsOriginal  || this.Character.IsPartyMember)
			{

				if (this.Character.Condition.Where(p => p.Type == "coma").Any())
				{


					UserDataManager.MainView.LogView.AddMessage(
						string.Format("{0}は意識が戻らない・・・。",
						this.Character.Name));

					return;
				}


				// 探索中
				if (UserDataManager.Character.Board.Round == -1)
				{
					var result = new TargetResult();
					result.TargetLocation = this.Character.Location;
					result.TargetCharacterIds.Add(this.Character.Id);
					Utility.DefaultFactory.DefaultActionFactory.CreateActionData(ActionType.FirstAid, UserDataManager.OperateContext.GetCharacter()).SelectTarget(this.Character.Id, result.TargetLocation.Value);
				}
			}

			// ダウン状態ならドロップ可能にする。
			else if (UserDataManager.OperateContext.ValidateIfOwn())
			{
				var message = new DropMessage()
				{
					TargetId = this.DetailData.Id,
					DropType = DropType.Object,
					CharacterId = UserDataManager.Character.Id,
				};
				UserDataManager.QuestNotesClient.SendMessage(message, true);

			}
		}
		void PickItem()
		{
			// With a weight limit of zero extra, any overload blocks pickup before a message is
			// sent.
			if (UserDataManager.Character.Weight.IsTotalOver(0))
			{
				UserDataManager.MainView.LogView.AddMessage("所持数が最大のためアイテムを拾うことができません。");
				return;
			}

			if (UserDataManager.OperateContext.ValidateIfOwn())
			{
				var message = new ItemMessage()
				{
					CharacterItemId = this.DetailData.Id,
					TargetCharacterId = UserDataManager.Character.Id,
					ItemMessageType = ItemMessageType.Pick,
				};
				UserDataManager.QuestNotesClient.SendMessage(message, true);
			}
		}

		Task<bool> InvokeEvent(string owner, string eventId, string argument, bool isRequireEndNotify = false)
		{
			// An empty event id yields TaskUtility.True without creating an invoker.
			if (string.IsNullOrEmpty(eventId))
			{
				return TaskUtility.True;
			}

			var invoker = this.CreateInvoker(owner, eventId, argument,isRequireEndNotify);
			return UserDataManager.EventManager.InvokePersonalEvent(invoker);
		}

		EventInvoker CreateInvoker(string owner, string eventId, string argument, bool isRequireEndNotify=false)
		{
			// A null owner falls back to the operating character's id; the same id is used as both
			// actor and invoker.
			owner = owner ?? UserDataManager.OperateContext.GetCharacter().Id;

			return new EventInvoker()
			{
				EventIdOrUrl = eventId,
				Argument = argument,
				IsRequireEndNotify = isRequireEndNotify,
				ActorCharacterId = owner,
				InvokerCharacterId = owner
			};
		}

		public Task<bool> InvokeEvent(string owner, bool isRequireNotify)
		{
			// Passes this piece's Id as the event argument so the event knows which object raised
			// it.
			return this.InvokeEvent(owner, this.EventId, this.Id, isRequireNotify);
		}

		public Task<bool> InvokeStatusChangeEvent(string owner, bool isRequireNotify)
		{
			return this.InvokeEvent(owner, this.StatusChangeEventId, this.Id, isRequireNotify);
		}



		private TaskCompletionSource<bool> _taskMoving;

		private TaskCompletionSource<bool> _taskUnitMoving;

		/// <summary>
		/// 移動中か否か
		/// </summary>
		[XmlIgnore, IgnoreDataMember]
		public bool IsMoving
		{
			// True between the start of a walk and OnFinish completing _taskMoving.
			get
			{
				return !this._taskMoving.Task.IsCompleted;
			}
		}

		// ロケーション
		Location _location = Location.NoLocation;

		[DataMember]
		public Location Location
		{
			get
			{
				return this._location;
			}
			set
			{
				// Keeps the bound character's location equal to the piece's location.
				this._location = value;
				if (this.Character != null)
				{
					this.Character.Location = this._location;
				}
			}
		}

		public Task<bool> MoveByEffect(int count, Location targetLocation, string contextId = null)
		{
			var context = new MoveContext();
			context.Id = contextId;
			context.Location = targetLocation;
			context.Count = count;
			context.IgnoreWait = true;
			// Notification starts as Both only for a board event notifier, but any tactics mode
			// other than Result forces Both, so None survives only in Result mode on a
			// non-notifier client.
			context.Notification = UserDataManager.IsBoardEventNotifier ? MoveNotificationType.Both : MoveNotificationType.None;

			if (UserDataManager.ActionManager.TacticsMode != TacticsMode.Result)
			{
				context.Notification = MoveNotificationType.Both;
			}

			// Longer pushes animate faster: count 3 gives Fast, count 5 passes both checks and
			// ends VeryFast, count 1 keeps the context's default speed.
			if (count >= 2)
			{
				context.Speed = MoveSpeed.Fast;
			}

			if (count >= 4)
			{
				context.Speed = MoveSpeed.VeryFast;
			}


			// Outside Result mode, a piece owned by another client is moved there; the returned
			// task comes from MoveMonitor.
			if (UserDataManager.MoveMonitor.IsRequireBridge(this) && UserDataManager.ActionManager.TacticsMode != TacticsMode.Result)
			{
				// 移動権限を持っているクライアントに処理を投げる

				return UserDataManager.MoveMonitor.CreateByEffect(this.Character.Id, context);

			}

			var task = this.Move(context);

			// After a local push outside Result mode, other logged-in clients are told the effect
			// finished, tagged with the caller's contextId.
			task.ContinueWithHandled(p =>
			{
				// タクティクスではないかつ、待機中のプレイヤーがいたら
				if (UserDataManager.ActionManager.TacticsMode != TacticsMode.Result && UserDataManager.Scene.HasOtherLoginCharacter())
				{
					this.SendReplyForEffect(contextId);
				}

			});

			return task;
		}

		void SendReplyForEffect(string contextId)
		{
			var message = new MoveMessage()
			{
				RequestType = MoveRequestType.Callback,
				ContextId = contextId,
				TargetCharacterId = this.CharacterId,
				IsBroadcast = true,
			};
			UserDataManager.QuestNotesClient.SendMessage(message, true);
		}

		public event EventHandler<MovingEventArgs> Moving;

		protected virtual void OnMoving(MovingEventArgs e)
		{
			EventHandler<MovingEventArgs> changed = Moving;
			if (changed != null)
				changed(this, e);
		}

		public event EventHandler Moved;

		protected virtual void OnMoved(EventArgs e)
		{
			EventHandler changed = Moved;
			if (changed != null)
				changed(this, e);
		}

		/// <summary>
		/// Takes one step. LocationSelector picks the next cell toward the target; _moveCount
		/// limits the number of steps. Example: Count 2 goes 2 to 1 (step), 1 to 0 (step), 0 to -1,
		/// where the count and target are cleared and direction becomes None, so CanMove fails and
		/// OnFinish ends the walk after exactly two steps.
		/// </summary>
		void MoveNext()
		{
			var selector = new LocationSelector();
			var newPoint = selector.GetNextLocation(this.Character, this.MoveContext.IsThrough);

			var currentLocation = this.Location;
			var direction = this.Location.GetDirection(newPoint);

			if (this._moveCount.HasValue)
			{
				this._moveCount--;
				if (this._moveCount < 0)
				{
					this._moveCount = null;
					this.TargetLocation = null;


					direction = Directions.None;

				}
			}

			if (this.CanMove(direction, newPoint, selector))
			{
				// A fresh unit task marks this step as in flight; OnMovingCompleted completes it.
				this._taskUnitMoving = new System.Threading.Tasks.TaskCompletionSource<bool>();

				// 移動する。
				this.Location = newPoint.Value;
				this.OnMoving(new MovingEventArgs() { TargetLocation = this.Location, CurrentLocation = currentLocation, Direction = direction, Speed = this.MoveContext.Speed });

				//フォローしていたら移動します。
				if (this.Follow.IsRequireMove(this.MoveContext))
				{
					this.Follow.Move(currentLocation, this.MoveContext);
				}

				//Messageを送信
				this.SendMoveMessage(false);

				// With automatic movement the step completes after a delay of the MoveContext
				// speed value in milliseconds; with manual movement the view is expected to call
				// OnMovingCompleted itself.
				if (this.View.IsManualMove == false)
				{
					UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(((int)this.MoveContext.Speed))).WithBoardPin().
						ContinueWithOnDispatcher(p =>
					{
						this.OnMovingCompleted();

					});
				}
			}
			else
			{
				this.OnFinish();
			}
		}


		void OnFinish()
		{
			// Raises Moved before completing the walk task; TrySetResult tolerates a task that is
			// already completed.
			lock (this)
			{
				this.OnMoved(new EventArgs());

				this._taskMoving.TrySetResult(true);
			}
		}


		/// <summary>
		/// Refuses when there is no direction; a pass-through move skips all other checks.
		/// Otherwise the cell must be enterable, a diagonal must not cut a corner, and outside an
		/// active scene the piece may not step next to a knocked-out character at its target.
		/// </summary>
		bool CanMove(Directions direction, Location? newPoint, LocationSelector moveLocationSelector)
		{
			if (direction == Directions.None)
			{
				return false;
			}

			if (this.MoveContext.IsThrough)
			{
				// すりぬける場合は、気絶している人の上でもOK
				return true;
			}


			LocationSelector selector = new LocationSelector();
			if (selector.CanMove(newPoint.Value, this.Character) == false)
			{
				return false;
			}

			// 回り込みチェック
			if (moveLocationSelector.CanMoveSkew(this.Character, direction) == false)
			{
				return false;
			}

			// ノックアップ回避
			if (!UserDataManager.IsActiveScene && this.IsTargetLocationNextOfKnockoutCharacter())
			{
				return false;
			}

			return true;
		}

		private int? _moveCount;

		/// <summary>
		/// Starts or redirects a walk. With notification Both and a piece owned by another client,
		/// the request is forwarded. Otherwise the context, step count and target are replaced
		/// first, so a walk already running simply continues toward the new target. That call
		/// returns the existing walk task unless IgnoreWait is set.
		/// </summary>
		public Task<bool> Move(MoveContext context)
		{
			if (context.Notification == MoveNotificationType.Both && UserDataManager.MoveMonitor.IsRequireBridge(this))
			{
				// 移動権限を持っているクライアントに処理を投げる
				return UserDataManager.MoveMonitor.Create(this.Character.Id, context);

			}

			this.MoveContext = context;

			// A context without an operator is attributed to the local user character.
			if (string.IsNullOrEmpty(context.OperatedBy))
			{
				this.MoveContext.OperatedBy = UserDataManager.Character.Id;
			}


			if (context.Count.HasValue)
			{
				this._moveCount = context.Count;
			}
			else
			{
				this._moveCount = null;
			}


			this.TargetLocation = context.Location;

			lock (this)
			{
				if (!this.IsMoving)
				{
					// A new walk discards interrupt waiters left from the previous one.
					this._overwritingMovingTaskStack = new Stack<TaskCompletionSource<bool>>();
					this._taskMoving = new System.Threading.Tasks.TaskCompletionSource<bool>();
					this.MoveNext();
				}
				else
				{
					//キャラクター移動の場合はここに
					if (context.IgnoreWait)
					{
						// PassThrough links the new source to the previous walk task, so callers
						// of the older walk are tied to the replacing one.
						var source = new TaskCompletionSource<bool>();
						source.Task.PassThrough(this._taskMoving);
						this._taskMoving = source;

						// If no step is animating the walk restarts now; otherwise a waiter is
						// pushed and MoveNext runs once OnMovingCompleted pops it.
						if (this._taskUnitMoving.Task.IsCompleted)
						{
							this.MoveNext();
						}
						else
						{
							var unitSource = new TaskCompletionSource<bool>();
							this._overwritingMovingTaskStack.Push(unitSource);
							unitSource.Task.ContinueWithIfOnDispatcher(p =>
							{
								this.MoveNext();
							});
						}

						return source.Task;
					}
				}
			}

			return this._taskMoving.Task;
		}

		/// <summary>
		/// Forwarded when another client owns the piece. Locally it clears the target and returns
		/// the current step's task, so a caller such as Jump waits until the step in flight has
		/// finished.
		/// </summary>
		public Task Stop(bool canBridge = true)
		{
			if (canBridge && UserDataManager.MoveMonitor.IsRequireBridge(this))
			{
				return UserDataManager.MoveMonitor.CreateStop(this.Character.Id);

			}

			this.TargetLocation = null;
			return this._taskUnitMoving.Task;
		}

		/// <summary>
		/// A pending target request takes priority: the piece becomes the target only if it is the
		/// sole attending character on its cell. Outside an active scene the operating character
		/// then acts on it: adjacent means RunAction, otherwise it walks toward it unless a Move
		/// condition blocks it.
		/// </summary>
		public void Select()
		{
			// ターゲットを要求中の場合。
			if (UserDataManager.ActionManager.TargetRequest.Request != null)
			{
				if (this.Character != null)
				{
					// 複数人いないなら。
					if (UserDataManager.Scene.GetAttendCharactersByLocation(this.Location).Count() == 1)
					{
						UserDataManager.ActionManager.TargetRequest.SelectTarget(this.Id, this.Location);
					}
					else
					{
						UserDataManager.MainView.LogView.AddMessage("複数の対象があるので、表示されているキャラクタータグから選択してください。");
					}
				}
			}
			else
			{
				// タクティクスの場合は反応を選択する。
				if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Reaction && UserDataManager.ActionManager.TargetRequest.Request == null && this.Character != null)
				{
					UserDataManager.ActionManager.SelectReaction(this.Character.Id);
				}
			}

			if (!UserDataManager.IsActiveScene)
			{
				var character = UserDataManager.OperateContext.GetCharacter();
				if (!character.HasCondition(ConditionType.Action) && character.IsAttendScene())
				{
					var currentBoardObject = UserDataManager.Scene.GetBoardObject(character.Id);
					if (currentBoardObject != null)
					{
						if (this.Location.IsNext(currentBoardObject.Location))
						{
							this.RunAction();
						}
						else
						{
							if (!character.HasCondition(ConditionType.Move))
							{
								var context = new MoveContext()
								{
									Notification = MoveNotificationType.Both,
									Location = this.Location
								};
								currentBoardObject.Move(context);

							}
							else
							{
								UserDataManager.MainView.LogView.AddMessage("操作中のキャラクターは移動できません。");
							}
						}
					}
				}
				else
				{
					UserDataManager.MainView.LogView.AddMessage("操作中のキャラクターは行動できません。");
				}
			}
		}

		/// <summary>
		/// Yields invokers lazily, in order: the board's enter event for this piece's cell, then
		/// the enter events of other attending characters next to point, then the entering
		/// character's own enter event once per neighbour, owned by that neighbour. In Result mode
		/// every invoker requests an end notification.
		/// </summary>
		IEnumerable<EventInvoker> CreateEnterEventInvokers(Character character, Location point)
		{

			var enterEventId = UserDataManager.Character.Board.GetEnterEventId(this.Location);


			// エンターイベント
			if (!string.IsNullOrEmpty(enterEventId))
			{
				yield return this.CreateInvoker(this.Id, enterEventId, null, UserDataManager.ActionManager.TacticsMode == TacticsMode.Result);
			}


			var characters = UserDataManager.Scene.GetAttendCharacters(true, false).Where(p => p.Location.IsNext(point)).Where(p => p.Id != character.Id).ToList();


			// 通路のエンターイベント
			var corridorEnterEventIds = characters.Select(p => p.BoardObject.EnterEventId).Where(p => !string.IsNullOrEmpty(p));
			foreach (var eventId in corridorEnterEventIds)
			{
				yield return this.CreateInvoker(this.Id, eventId, null, UserDataManager.ActionManager.TacticsMode == TacticsMode.Result);

			}

			// キャラクターに紐づいているENTERイベント
			if (!string.IsNullOrEmpty(character.BoardObject.EnterEventId))
			{
				foreach (var nextCharacter in characters)
				{
					yield return this.CreateInvoker(nextCharacter.Id, character.BoardObject.EnterEventId, null, UserDataManager.ActionManager.TacticsMode == TacticsMode.Result);

				}
			}
		}

		Task<bool> InvokeEnterEvent(Character character, Location point)
		{
			var invokers = this.CreateEnterEventInvokers(character, point);
			return UserDataManager.EventManager.InvokePersonalEvent(invokers);
		}

		/// <summary>
		/// Teleports. Forwarded when notifying and another client owns the piece. Otherwise it
		/// waits for the current step via Stop, then sets the location, clears the target, updates
		/// the view and sends a Jump message. Enter events run unless the move passes through, and
		/// their result completes the returned task.
		/// </summary>
		public Task<bool> Jump(MoveContext context)
		{
			//遠隔の場合
			if (context.Notification != MoveNotificationType.None && UserDataManager.MoveMonitor.IsRequireBridge(this))
			{
				// 移動権限を持っているクライアントに処理を投げる
				return UserDataManager.MoveMonitor.CreateJump(this.Character.Id, context);

			}

			TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
			this.Stop(context.Notification != MoveNotificationType.None).ContinueWithOnDispatcher(p =>
			{
				this.Location = context.Location;
				this.TargetLocation = null;
				this.View.Jump(context.Location);
				this.MoveContext = context;

				this.SendMoveMessage(true);


				if (!context.IsThrough)
				{
					// エンター
					this.InvokeEnterEvent(this.Character, this.Location).PassThrough(taskSource);
				}
				else
				{
					taskSource.SetResult(true);
				}
			});
			return taskSource.Task;
		}

		/// <summary>
		/// Nothing is sent when notification is None. Both makes the message a broadcast; only
		/// plain moves carry a speed.
		/// </summary>
		private void SendMoveMessage(bool isJump)
		{
			//通行可能とか不可とかもあるので、ここで送っちゃいます。
			if (this.MoveContext.Notification != MoveNotificationType.None)
			{
				var message = new MoveMessage()
				{
					TargetCharacterId = this.Id,
					X = this.Location.X,
					Y = this.Location.Y,
				};
				if (isJump)
				{
					message.MoveMessageType = MoveMessageType.Jump;
				}
				else
				{
					message.MoveMessageType = MoveMessageType.Move;
					message.Speed = this.MoveContext.Speed;
				}
				message.IsBroadcast = this.MoveContext.Notification == MoveNotificationType.Both;
				message.UpdateAt = DateTime.Now;
				UserDataManager.QuestNotesClient.SendMessage(message, true);
			}
		}

		/// <summary>
		/// Ends one step. A pending interrupt waiter takes over the continuation. Pass-through
		/// walks step again at once. Otherwise it waits for the root of the current event chain
		/// unless IgnoreWait is set, finishes if the board is gone, or runs enter events first. A
		/// false enter result sets _moveCount to 0, so the next MoveNext ends the walk.
		/// </summary>
		public void OnMovingCompleted()
		{
			lock (this)
			{
				this._taskUnitMoving.TrySetResult(true);

				// 割り込みがあった場合
				if (this._overwritingMovingTaskStack.Any())
				{
					this._overwritingMovingTaskStack.Pop().SetResult(true);
				}
				else
				{
					if (this.MoveContext.IsThrough == true)
					{
						this.MoveNext();
					}
					else
					{
						if (!this.MoveContext.IgnoreWait && UserDataManager.EventManager.CurrentEventInvoker != null)
						{
							// ルートの終了を見る。
							UserDataManager.EventManager.CurrentEventInvoker.GetContextRootInvoker().EventTask.ContinueWithIfOnDispatcher(p =>
							{
								// Re-enters this method after the event chain ends, so the checks
								// run again against the state at that time.
								this.OnMovingCompleted();
							});
						}
						else if (UserDataManager.Character == null || UserDataManager.Character.Board == null)
						{
							// 盤面を離れた後(移動先の読み込み中)に一歩が終わった: 歩みはここで終える
							this.OnFinish();
						}
						else
						{
							// エンター
							this.InvokeEnterEvent(this.Character, this.Location).ContinueWithOnDispatcher(task =>
							{
								if (!task.Result)
								{
									this._moveCount = 0;
								}
								this.MoveNext();

							});

						}
					}
				}
			}
		}


		[XmlIgnore, IgnoreDataMember]
		public IBoardObjectView View
		{
			get;
			set;
		}




		/// <summary>
		/// Re-initializes tasks, follow state and subscriptions, re-attaches party members to their
		/// owner and shows the room owned by this character, if any.
		/// </summary>
		public void OnShowing()
		{
			// 全クリアの後、イベントにより再配置された時用
			this.Init();


			var character = this.DetailData as Character;
			if(character != null && character.IsPartyMember)
			{
				this.Follow.FollowOwner();
			}

			if (UserDataManager.Rooms != null && character != null)
			{
				var room = UserDataManager.Rooms.Where(p => p.OwnerId == character.Id).FirstOrDefault();
				if (room != null)
				{
					this.View.ShowRoom(room);
				}
			}
		}


		/// <summary>
		/// ターゲット地点が、戦闘不能者に隣接しているか否か
		/// </summary>
		/// <returns></returns>
		public bool IsTargetLocationNextOfKnockoutCharacter()
		{
			// True only when a target exists, it is adjacent to the character's current cell, and
			// some character attending on that target cell is knocked out.
			if (this.TargetLocation == null)
			{
				return false;
			}
			else
			{
				var current = this.Character.Location;
				if (!current.IsNext(this.TargetLocation.Value))
				{
					return false;
				}

				return UserDataManager.Scene.GetAttendCharactersByLocation(this.TargetLocation.Value).Any(p => p.IsKnockedOut());
			}
		}

		public Model.View.Color GetActualColor()
		{
			// Without loaded board data and a user board the piece is drawn transparent.
			if (UserDataManager.BoardData != null && UserDataManager.Character.Board != null)
			{
				// 自分で色が指定されている場合。
				if (!string.IsNullOrEmpty(this.Color))
				{
					// An explicit colour code wins unless it parses to Transparent, in which case
					// the boss, rare and default rules apply.
					var colorFromSetting = Model.View.Color.FromColorCode(this.Color);
					if (colorFromSetting != Model.View.Color.Transparent)
					{
						return colorFromSetting;
					}
				}

				// ボス。

				var character = this.DetailData as Character;
				if (character != null && character.IsBoss)
				{
					// トマト。
					return new Model.View.Color()
					{
						R = 255,
						G = 99,
						B = 71
					};
				}
				// レア。
				if (character != null && character.IsRare)
				{
					return new Model.View.Color()
					{
						R = 80,
						G = 80,
						B = 0,
					};
				}


				// デフォルトカラー
				return new Model.View.Color
				{
					B = 50,
					R = 50,
					G = 50,
				};
			}
			else
			{
				return Model.View.Color.Transparent;
			}
		}
	}
}
