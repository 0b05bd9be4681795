/*
 * Holds the state of one game board and sets it up when it is entered. The state covers its
 * identifiers, round and step counters, items, variables, characters, rooms, tips, tip objects and
 * round effects. Initialize must run before the board is used. It wires collection change
 * notifications, merges tip objects from the shared board data with saved ones, fills in missing
 * variable defaults and starts the control commands in the background. It then either takes
 * ownership for the current scenario or only syncs the name. Select turns a click on a location
 * into a move or a tip click event, after checking scene, target-request and condition state held
 * in UserDataManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Command;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// ボードエンティティ
    /// </summary>
    [DataContract(IsReference=true)]
    public class Board: StructuralObjectBase,IEntity,ISerializedCloneable
    {
        #region //定数

            /// <summary>
            /// GetOriginalId cuts the Id at the first "@", so "forest@x1" yields "forest".
            /// </summary>
            public const string PrivateIdSeparator = "@";
            /// <summary>
            /// Any Id containing "$" makes IsChannel true.
            /// </summary>
            public const string ChannelIdSeparator = "$";

        #endregion

        #region //フィールド

            [DataMember] public List<string> CharacterIds {get; set;}
            [DataMember] public virtual string Id {get; set;}
            [DataMember] public virtual string Image {get; set;}
            [DataMember] public virtual string Sound {get; set;}

            string EventContextIdField;
            /// <summary>
            /// IsInvokedEvent is derived from this value, and both null and "" count as no event.
            /// </summary>
            [DataMember] public virtual string EventContextId
            {
                get
                {
                    return this.EventContextIdField;
                }

                set
                {
                    if(this.EventContextIdField != value)
                    {
                        this.EventContextIdField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("EventContextId"));
                    }
                }
            }

            /// <summary>
            /// A new source is created by each Initialize call. It is completed by Initialize
            /// itself, by the object-creation chain, or by SetInitializeTask, whichever comes
            /// first.
            /// </summary>
            TaskCompletionSource<bool> _initializeTaskSource;
            /// <summary>
            /// TrySetResult makes a second completion a no-op rather than an error. The source
            /// exists only after Initialize has created it.
            /// </summary>
            public void SetInitializeTask()
            {
                this._initializeTaskSource.TrySetResult(true);
            }

            [IgnoreDataMemberAttribute] [XmlIgnore] public bool IsInvokedEvent
            {
                get
                {
                    return !string.IsNullOrEmpty(this.EventContextId);
                }
            }

            string NameField;
            /// <summary>
            /// Like the other notifying properties, the setter raises PropertyChanged only when the
            /// value really changes, so assigning the same name sends no notification.
            /// </summary>
            [DataMember] public string Name
            {
                get
                {
                    return this.NameField;
                }

                set
                {
                    if(this.NameField != value)
                    {
                        this.NameField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Name"));
                    }
                }
            }

            string OwnerScenarioIdField;
            [DataMember] public virtual string OwnerScenarioId
            {
                get
                {
                    return this.OwnerScenarioIdField;
                }

                set
                {
                    if(this.OwnerScenarioIdField != value)
                    {
                        this.OwnerScenarioIdField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("OwnerScenarioId"));
                    }
                }
            }

            int RoundField;
            [DataMember] public int Round
            {
                get
                {
                    return this.RoundField;
                }

                set
                {
                    if(this.RoundField != value)
                    {
                        this.RoundField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Round"));
                    }
                }
            }

            [DataMember] public virtual string ActiveSound {get; set;}

            string OperatorIdField;
            [DataMember] public string OperatorId
            {
                get
                {
                    return this.OperatorIdField;
                }

                set
                {
                    if(this.OperatorIdField != value)
                    {
                        this.OperatorIdField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("OperatorId"));
                    }
                }
            }

            int? StepField;
            /// <summary>
            /// Null means no step has been counted yet. IncrementStep turns null into 0 rather than
            /// 1.
            /// </summary>
            [DataMember] public int? Step
            {
                get
                {
                    return this.StepField;
                }

                set
                {
                    if(this.StepField != value)
                    {
                        this.StepField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Step"));
                    }
                }
            }

            [DataMember] public virtual string PrivateId {get; set;}
            [DataMember] public virtual bool IsOpened {get; set;}
            
            [IgnoreDataMemberAttribute] [XmlIgnore]
            public virtual bool IsChannel
            {
                get
                {
                    // Only the presence of the separator matters, wherever it appears in the Id.
                    return this.Id.Contains(Board.ChannelIdSeparator);
                }
            }

            bool IsSurpriseField;
            [DataMember] public bool IsSurprise
            {
                get
                {
                    return this.IsSurpriseField;
                }

                set
                {
                    if(this.IsSurpriseField != value)
                    {
                        this.IsSurpriseField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("IsSurprise"));
                    }
                }
            }

            int? StepCountField;
            /// <summary>
            /// Follows the same null-then-zero counting as Step, via IncrementStepCount.
            /// </summary>
            [DataMember] public int? StepCount
            {
                get
                {
                    return this.StepCountField;
                }

                set
                {
                    if(this.StepCountField != value)
                    {
                        this.StepCountField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("StepCount"));
                    }
                }
            }

            DateTime? LastVisitedField;
            [DataMember] public DateTime? LastVisited
            {
                get
                {
                    return this.LastVisitedField;
                }

                set
                {
                    if(this.LastVisitedField != value)
                    {
                        this.LastVisitedField = value;
                        this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("LastVisited"));
                    }
                }
            }

            /// <summary>
            /// These collections are excluded from XML serialization but kept for the data
            /// contract. The constructor gives each one an empty instance.
            /// </summary>
            [XmlIgnore] [DataMember] public virtual ObservableCollection<BoardItem> BoardItem {get; set;}
            [XmlIgnore] [DataMember] public virtual ObservableCollection<BoardVariable> BoardVariable {get; set;}
            [XmlIgnore] [DataMember] public virtual ObservableCollection<Character> Character {get; set;}
            [XmlIgnore] [DataMember] public virtual ObservableCollection<Room> Room {get; set;}

            /// <summary>
            /// IDが秘匿化されているならオリジナルIDを返し、そうでないならそのままIDを返す
            /// </summary>
            public string GetOriginalId()
            {
                // Only the text before the first separator is kept. "a@b@c" becomes "a", and an Id
                // without "@" is returned unchanged.
                return this.Id.Contains(Board.PrivateIdSeparator) ? this.Id.Remove(this.Id.IndexOf(Board.PrivateIdSeparator)) : this.Id;
            }

            /// <summary>
            /// The container is built lazily, once, from the Id and BoardVariable collection
            /// present at first access. Because the getter never rebuilds it, a later change to Id
            /// is not passed on to the container.
            /// </summary>
            SharedVariableContainer<BoardVariable> _variableContainer;
            [IgnoreDataMemberAttribute]
            [XmlIgnore]
            public SharedVariableContainer<BoardVariable> VariableContainer
            {
                get
                {
                    if(this._variableContainer == null)
                    {
                        this._variableContainer = new SharedVariableContainer<BoardVariable>();
                        this._variableContainer.VariableType = VariableType.Board;
                        this._variableContainer.Id = this.Id;
                        this._variableContainer.VariableSource = this.BoardVariable;
                    }
                    return this._variableContainer;
                }
            }

            [DataMember] public virtual ObservableCollection<Tip> Tip {get; set;}

            [DataMember] public virtual ObservableCollection<TipObject> TipObjects {get; set;}

            [IgnoreDataMemberAttribute] [XmlIgnore] [Bindable]
            public int LoginCount
            {
                get
                {
                    return this.Character.Where(p => p.IsLogin).Count();
                }
                set{}
            }

            [IgnoreDataMemberAttribute] [XmlIgnore] [Bindable]
            public int PlayerCount
            {
                get
                {
                    return this.Character.Where(p => p.IsOriginal).Count();
                }
                set{}
            }

            [IgnoreDataMemberAttribute] [XmlIgnore] [Bindable]
            public int RoomCount
            {
                get
                {
                    return this.Room.Count();
                }
                set{}
            }

            /// <summary>
            /// AddRoundEffect keeps at most one entry per Tag in this collection.
            /// </summary>
            [DataMember] public virtual ObservableCollection<EffectData> RoundEffects {get; set;}

        #endregion

        #region //生成

            public Board()
            {
                this.BoardItem = new ObservableCollection<BoardItem>();
                this.BoardVariable = new ObservableCollection<BoardVariable>();
                this.Character = new ObservableCollection<Character>();
                this.Room = new ObservableCollection<Room>();
                this.TipObjects = new ObservableCollection<TipObject>();
                this.Tip = new ObservableCollection<Tip>();
                this.RoundEffects = new ObservableCollection<EffectData>();
                this.CharacterIds = new List<string>();
            }

        #endregion

        #region //初期化

            /// <summary>
            /// Both counts are derived from Character, so they are refreshed together whenever that
            /// collection changes.
            /// </summary>
            void RefreshCount()
            {
                this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("LoginCount"));
                this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("PlayerCount"));
            }

            /// <summary>
            /// The handlers attach to the Character and Room instances present at this moment. A
            /// collection assigned to those properties later is not watched.
            /// </summary>
            void SetPropertyChangedEvent()
            {
                this.Character.CollectionChanged += (s, e) =>
                {
                    this.RefreshCount();
                };
                this.Room.CollectionChanged += (s, e) =>
                {
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Room"));
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("RoomCount"));
                };
            }

            /// <summary>
            /// The first pass makes sure every id in BoardVariableIds has a declaration, adding an
            /// empty one to the shared board data if needed. The second pass sets a value only for
            /// variables the container does not yet hold, so values that are already present are
            /// left alone.
            /// </summary>
            void SetBoardVariableDefault()
            {
                foreach(var variableId in UserDataManager.BoardData.BoardVariableIds)
                {
                    if(!UserDataManager.BoardData.BoardVariables.Any(p => p.VariableId == variableId))
                    {
                        UserDataManager.BoardData.BoardVariables.Add(new VariableDeclare{VariableId = variableId});
                    }
                }

                foreach(var variableDeclare in UserDataManager.BoardData.BoardVariables)
                {
                    if(!this.VariableContainer.HasVariable(variableDeclare.VariableId))
                    {
                        // A collection variable with no default gets a serialized empty list
                        // instead of an empty string, so readers always find a list.
                        if(variableDeclare.IsCollection && string.IsNullOrEmpty(variableDeclare.DefaultValue))
                        {
                            this.VariableContainer.Set(variableDeclare.VariableId, SerializeUtility.SerializeList(new List<string>()), false);
                        }
                        else
                        {
                            this.VariableContainer.Set(variableDeclare.VariableId, variableDeclare.DefaultValue, false);
                        }
                    }
                }
            }

            public Task Initialize()
            {
                // Each call starts a fresh task, so callers awaiting an earlier Initialize are not
                // completed by this one.
                this._initializeTaskSource = new TaskCompletionSource<bool>();
                // Event wiring and tip objects come before variables and controls. This way
                // control commands started in InitializeControl see the merged tip objects and
                // defaulted variables.
                this.SetPropertyChangedEvent();
                this.SetBoardTipObject();
                this.SetBoardVariableDefault();
                this.InitializeControl();

                if(!string.IsNullOrEmpty(this.Image))
                {
                    UserDataManager.MainView.SetBackgroundImage(this.Image);
                }

                // An empty owner means the board is new to this scenario. It is claimed with the
                // current scenario's Id before anything else is decided.
                if(string.IsNullOrEmpty(this.OwnerScenarioId))
                {
                    this.OwnerScenarioId = UserDataManager.ScenarioData.Id;
                    // Only the event notifier renames the board and creates its objects. Otherwise
                    // the returned task stays pending until SetInitializeTask is called.
                    if(UserDataManager.IsBoardEventNotifier)
                    {
                        this.UpdateBoardName();
                        // The initialize task is tied to the object-creation task through
                        // PassThrough.
                        this.InitializeBoardObject().PassThrough(this._initializeTaskSource);
                    }
                }
                else
                {
                    // An already owned board only resyncs its name when it differs from the board
                    // data. It completes at once, without creating objects.
                    if(this.Name != UserDataManager.BoardData.Name)
                    {
                        this.UpdateBoardName();
                    }
                    this._initializeTaskSource.TrySetResult(true);
                }
                
                return this._initializeTaskSource.Task;
            }

            /// <summary>
            /// Sets the name locally first, then broadcasts it as a Name-type BoardMessage carrying
            /// that value.
            /// </summary>
            void UpdateBoardName()
            {
                this.Name = UserDataManager.BoardData.Name;

                var message = new BoardMessage();
                message.Value = this.Name;
                message.Type = BoardMessageType.Name;
                UserDataManager.QuestNotesClient.SendMessage(message);
            }

            /// <summary>
            /// All control commands are copied into one EventData and run as a single background
            /// event. The result is not awaited, so Initialize continues without waiting for them.
            /// </summary>
            void InitializeControl()
            {
                var eventData = new EventData();
                foreach(var control in UserDataManager.BoardData.ControlList)
                {
                    eventData.CommandList.Add(control);
                }

                var invoker = new EventInvoker{IsBackground = true, EventData = eventData};
                UserDataManager.EventManager.Invoke(invoker);
            }

            Task InitializeBoardObject()
            {
                // This task, not the event's own task, is what Initialize waits on. It completes
                // only after the owner-scenario reply arrives.
                var taskSource = new TaskCompletionSource<bool>();
                var eventData = new EventData();
                foreach(var command in UserDataManager.BoardData.ObjectList)
                {
                    eventData.CommandList.Add(command);
                }

                var invoker = new EventInvoker{IsBackground = true, EventData = eventData};
                // Every creation command is flagged as initializing. Commands of other types in
                // the list are left unchanged.
                foreach(var command in invoker.EventData.CommandList.OfType<CreateObjectCommand>())
                {
                    command.IsInitializing = true;
                }

                // When the board has a boss, only the first creation command for a NonPlayer
                // object is flagged as the boss. Later NonPlayer commands stay ordinary.
                if(UserDataManager.BoardData.HasBoss)
                {
                    var bossCommand = invoker.EventData.CommandList.Cast<CreateObjectCommand>().Where(p => p.BoardObject.ObjectType == ObjectType.NonPlayer).FirstOrDefault();
                    if(bossCommand != null)
                    {
                        bossCommand.IsBoss = true;
                    }
                }

                // The owner update is sent only after the object-creation event has run, so
                // receivers learn the owner after the objects exist.
                UserDataManager.EventManager.Invoke(invoker).ContinueWithHandled(p =>
                {
                    this.UpdateScenarioId(() =>
                    {
                        taskSource.SetResult(true);
                    });
                });

                return taskSource.Task;
            }
            
            /// <summary>
            /// Sends the scenario's BaseScenairoId as an OwnerScenarioId message and runs the
            /// action when the reply comes back.
            /// </summary>
            void UpdateScenarioId(System.Action action)
            {
                var message = new BoardMessage();
                message.Value = UserDataManager.ScenarioData.BaseScenairoId;
                message.Type = BoardMessageType.OwnerScenarioId;
                UserDataManager.QuestNotesClient.SendReplyMessage(message, action);
            }

            /// <summary>
            /// Builds tip objects from the board data, then lets saved tip objects override them by
            /// Location. A saved object replaces the data one at its location. A saved object
            /// marked deleted removes the data one without being re-added. For example, data A(1,1)
            /// and B(2,2) with saved A'(1,1) and deleted B'(2,2) gives [A'].
            /// </summary>
            void SetBoardTipObject()
            {
                var tipObjects = new List<TipObject>();
                foreach(var command in UserDataManager.BoardData.TipObjectList)
                {
                    tipObjects.Add(command.GetTipObject());
                }

                if(this.TipObjects != null)
                {
                    foreach(var tipObjectExist in this.TipObjects)
                    {
                        // Only the first data tip object at that location is removed, so duplicate
                        // data entries at one location leave the others in place.
                        var sameTipObject = tipObjects.Where(p => p.Location == tipObjectExist.Location).FirstOrDefault();
                        if(sameTipObject != null)
                        {
                            tipObjects.Remove(sameTipObject);
                        }

                        if(!tipObjectExist.IsDeleted)
                        {
                            tipObjects.Add(tipObjectExist);
                        }
                    }
                }

                // The property gets a new collection instance, so holders of the old TipObjects
                // collection keep the pre-merge list.
                this.TipObjects = tipObjects.ToObservableCollection();
            }

        #endregion

        #region //処理

            /// <summary>
            /// The lookup goes through UserDataManager.Character.Board and takes the first tip
            /// object at the location. A location with no tip object does nothing.
            /// </summary>
            public void InvokeClickEvent(Location location)
            {
                var tipObject = UserDataManager.Character.Board.TipObjects.Where(p => p.Location == location).FirstOrDefault();
                if(tipObject != null)
                {
                    // The event is invoked with a null argument and false.
                    tipObject.InvokeEvent(null, false);
                }
            }

            /// <summary>
            /// Returns the new value. Successive calls from null give 0, 1, 2, and each assignment
            /// raises a Step change.
            /// </summary>
            public int IncrementStep()
            {
                if(!this.Step.HasValue)
                {
                    this.Step = 0;
                }
                else
                {
                    this.Step = this.Step + 1;
                }
                return this.Step.Value;
            }

            /// <summary>
            /// Same counting as IncrementStep, applied to StepCount: null gives 0, then each call
            /// adds one.
            /// </summary>
            public int IncrementStepCount()
            {
                if(!this.StepCount.HasValue)
                {
                    this.StepCount = 0;
                }
                else
                {
                    this.StepCount = this.StepCount + 1;
                }
                return this.StepCount.Value;
            }

            /// <summary>
            /// ラウンドエフェクトを登録する
            /// </summary>
            public void AddRoundEffect(EffectData effectData)
            {
                // Effects are matched by Tag, so adding an effect whose Tag matches an existing
                // one replaces it. The new entry goes to the end of the collection.
                var sameTagEffectData = this.RoundEffects.Where(p => p.Tag == effectData.Tag).FirstOrDefault();
                if(sameTagEffectData != null)
                {
                    this.RoundEffects.Remove(sameTagEffectData);
                }
                this.RoundEffects.Add(effectData);
            }

            /// <summary>
            /// 進入イベントを取得する
            /// </summary>
            public string GetEnterEventId(Location point)
            {
                // Returns null both when TipObjects is null and when no tip object at the point
                // has a non-empty EnterEventId. Only the first matching tip object is used.
                if(this.TipObjects == null)
                {
                    return null;
                }
                var tipObject = this.TipObjects.WithoutNull().Where(p => p.Location == point && !string.IsNullOrEmpty(p.EnterEventId)).FirstOrDefault();
                if(tipObject != null)
                {
                    return tipObject.EnterEventId;
                }
                return null;
            }

            /// <summary>
            /// Handles a click in this order: ignore during an active scene or a target request,
            /// check whether the operated character may act, then move or fire the tip click.
            /// </summary>
            public void Select(Location location)
            {
                if(UserDataManager.IsActiveScene)
                {
                    return;
                }
                else if(UserDataManager.ActionManager.TargetRequest.Request != null)
                {
                    //ターゲットリクエスト中はクリック無視
                    return;
                }

                var context = UserDataManager.OperateContext;
                var currentCharacter = context.GetCharacter();

                // Being out of the scene blocks the operated character just like an Action
                // condition does, and both produce the same log message.
                if(currentCharacter.HasCondition(ConditionType.Action) || !currentCharacter.IsAttendScene())
                {
                    //操作キャラクターにアクション不可がついているか、シーンに参加していないなら操作できない
                    UserDataManager.MainView.LogView.AddMessage("操作中のキャラクターは行動できません。");
                    return;
                }

                var boardObject = UserDataManager.Scene.GetBoardObject(currentCharacter.Id);
                // A character without a board object in the scene cannot act, and the click is
                // dropped silently.
                if(boardObject == null)
                {
                    return;
                }

                // A click on another location moves the character, if it has no Move condition. A
                // click on the character's own location fires that tip's click event instead.
                if(location != boardObject.Location)
                {
                    if(!currentCharacter.HasCondition(ConditionType.Move))
                    {
                        //操作キャラクターに移動不可がついていないなら移動する
                        var moveContext = new MoveContext
                        {
                            Notification = MoveNotificationType.Both,
                            Location = location
                        };
                        boardObject.Move(moveContext);
                    }
                    else
                    {
                        //操作キャラクターに移動不可がついているなら操作できない
                        UserDataManager.MainView.LogView.AddMessage("操作中のキャラクターは移動できません。");
                        return;
                    }
                }
                else
                {
                    //上記以外ならチップのクリックイベントを実行する
                    UserDataManager.Character.Board.InvokeClickEvent(location);
                }
            }
            
        #endregion
    }
}
