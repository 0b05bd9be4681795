/*
 * Models a chat room that the client lists, joins, leaves, creates and edits. Every action goes
 * through shared UserDataManager state: its QuestNotesClient sends messages, its Character points
 * at the current room, and AsyncContext holds RoomLoadTask. A join runs Join, then JoinCheck, then
 * SendJoinMessage; the server's reply is loaded with Load and becomes the current room. Characters
 * is rebuilt as a new collection by Load and LoadFromRoomId. Call SetCharacterChangedEvent after
 * either one, or the join and leave notices stop being logged.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;

using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;



namespace QuestNotesCommon.Model.Entity
{
    using View = QuestNotesCommon.View;
	/// <summary>
	/// IsReference = true writes shared instances once by reference, so a room reached through
	/// several entities keeps one identity after a round trip.
	/// </summary>
	[DataContract(IsReference = true)]
    public class Room : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        /// <summary>
        /// Both collections start out empty so that Load and SetCharacterChangedEvent work on a
        /// newly constructed room without null checks.
        /// </summary>
        public Room()
        {
            PlayerCharacter = new List<PlayerCharacter>();
            Characters = new ObservableCollection<Character>();
        }

		[DataMember]
		public string Id { get; set; }

        private string NameField;

		[DataMember]
        public string Name
        {
            get { return NameField; }
            set
            {
                // The equality guard means assigning the same value raises no notification; the
                // property name passes through Capitalize.With before it is raised.
                if (NameField != value)
                {
                    NameField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(Name)));
                }
            }
        }

        /// <summary>
        /// Password has no DataMember, so it is left out of contract serialization and only
        /// HasPassword goes with the room; Create and Edit copy it into RoomMessage instead.
        /// </summary>
        public string Password { get; set; }

        private string OwnerIdField;

		[DataMember]
        public string OwnerId
        {
            get { return OwnerIdField; }
            set
            {
                if (OwnerIdField != value)
                {
                    OwnerIdField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(OwnerId)));
                }
            }
        }

        private string DescriptionField;

		[DataMember]
        public string Description
        {
            get { return DescriptionField; }
            set
            {
                if (DescriptionField != value)
                {
                    DescriptionField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(Description)));
                }
            }
        }

        private string InvitingCharacterIdField;

		[DataMember]
        public string InvitingCharacterId
        {
            get { return InvitingCharacterIdField; }
            set
            {
                if (InvitingCharacterIdField != value)
                {
                    InvitingCharacterIdField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(InvitingCharacterId)));
                }
            }
        }

		[IgnoreDataMember]
        [Bindable()]
        public string OwnerCharacterName
        {
            // OwnerId is resolved through the character cache; an owner that is not found yields
            // an empty string rather than null.
            get
            {
                Character character = DataContainerManager.CharacterContainer.Get(OwnerId);
                if (character != null)
                    return character.CharacterBase.Name;
                else
                    return "";
            }
        }

        private int MaxCountField;

		[DataMember]
        public int MaxCount
        {
            get { return MaxCountField; }
            set
            {
                if (MaxCountField != value)
                {
                    MaxCountField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(MaxCount)));
                }
            }
        }

		[DataMember]
		public string BoardId { get; set; }

		[IgnoreDataMember]
		public virtual Board Board { get; set; }

		/// <summary>
		/// PlayerCharacter holds only the serialized player entries; Load turns their Ids into full
		/// Character objects in Characters.
		/// </summary>
		[DataMember]
        public virtual List<PlayerCharacter> PlayerCharacter { get; set; }

        private bool IsSessionField;
		[DataMember]
        public bool IsSession
        {
            get { return IsSessionField; }
            set
            {
                if (IsSessionField != value)
                {
                    IsSessionField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsSession)));
                }
            }
        }

        private bool HasPasswordField;

		[DataMember]
        public bool HasPassword
        {
            get { return HasPasswordField; }
            set
            {
                if (HasPasswordField != value)
                {
                    HasPasswordField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(HasPassword)));
                }
            }

        }

		/// <summary>
		/// Characters is not serialized and is filled only by Load or LoadFromRoomId.
		/// </summary>
		[Bindable()]
		[IgnoreDataMember]
		public ObservableCollection<Character> Characters { get; set; }

        public void Leave()
        {
            LeaveMessage message = new LeaveMessage() {
                AttendType = AttendType.Room,
            };
            // The leave request is sent, and the local current room is then cleared at once
            // without waiting for any reply.
            UserDataManager.QuestNotesClient.SendMessage(message, true);
            UserDataManager.Character.CharacterBase.PlayerCharacter.Room = null;
        }

        /// <summary>
        /// There are three cases: already in this room (log a notice and return a completed false),
        /// in another room (ask first, then continue), or in no room (go straight to JoinCheck).
        /// </summary>
        public Task<bool> Join()
        {
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null)
            {
                if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Id == Id)
                {
                    UserDataManager.MainView.LogView.AddMessage("既にそのルームに参加しています。");
                    return TaskUtility.False;
                }
                else
                {
                    TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
                    string message = $"既に他のルームに参加しています。現在のルームを出て、新しく[{Name}]に参加しますか？";

                    // Once the caution dialog's task completes, the current room is cleared and
                    // JoinCheck's outcome is forwarded into taskSource through PassThrough, so the
                    // caller's task finishes only when the whole join finishes.
                    DependencyUtility.Current.ShowNotifyTaskAsync(message, View.NotifyWindowButton.OKCancel, View.NotifyWindowType.Caution).ContinueWithIfOnDispatcher((taskReulst) => {

                        UserDataManager.Character.CharacterBase.PlayerCharacter.Room = null;

                        JoinCheck().PassThrough(taskSource);
                    });

                    return taskSource.Task;
                }
            }
            else
            {
                return JoinCheck();
            }
        }

		/// <summary>
		/// For a password room, a password view is shown first; a null result completes the task
		/// with false and sends nothing, and any other string is passed to SendJoinMessage. Rooms
		/// without a password send a null password.
		/// </summary>
		private Task<bool> JoinCheck()
		{
            if (HasPassword)
            {
                TaskCompletionSource<bool> taskSrouce = new TaskCompletionSource<bool>();

                DependencyUtility.Current.ShowPasswordInputViewTaskAsync().ContinueWithHandled((taskResult) =>
                {
                    if (taskResult.Result != null)
                    {
                        SendJoinMessage(taskResult.Result).PassThrough(taskSrouce);
                    }
                    else
                    {
                        taskSrouce.SetResult(false);
                    }
                });

                return taskSrouce.Task;
            }
            else
            {
                return SendJoinMessage(null);
            }
        }

		public Task Load()
		{
			// One GetOrLoadAsync call is made per player entry, so characters already in the
			// container are reused rather than fetched again.
			IEnumerable<Task<Character>> tasks = PlayerCharacter.Select((p) => DataContainerManager.CharacterContainer.GetOrLoadAsync(p.Id));

			return UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled((p)=> {
				// Results are read in PlayerCharacter order; for example, entries with ids A and B
				// produce Characters [A, B] even if B finished loading first.
				Characters = tasks.Select((p2) => p2.Result).ToObservableCollection();

			});
		}

		public Task<bool> SendJoinMessage(string password = null)
        {
            TaskCompletionSource<bool> taskSrouce = new TaskCompletionSource<bool>();

            JoinMessage joinMessage = new JoinMessage();
            joinMessage.AttendType = AttendType.Room;
            joinMessage.TargetId = Id;
            joinMessage.Password = password;
            // A fresh RoomLoadTask is installed before sending, so other code can wait on the room
            // load; a refused join resets it to null.
            UserDataManager.AsyncContext.RoomLoadTask = new TaskCompletionSource<bool>();
            UserDataManager.QuestNotesClient.SendReplyMessage<Room>(joinMessage, (room) =>
            {
                if (room != null)
                {

                    // The reply room gets its characters loaded before anything is published, so
                    // UI bound to the current room never sees an empty Characters list.
                    room.Load().ContinueWithOnDispatcher((p) => {

                        Room targetRoom = UserDataManager.Rooms.Find(room.Id);
                        // An older instance with the same Id is removed before the reply instance
                        // is added, so Rooms keeps one entry per Id and that entry matches the
                        // current room.
                        UserDataManager.Rooms.Remove(targetRoom);
                        UserDataManager.Character.CharacterBase.PlayerCharacter.Room = room;
                        UserDataManager.Rooms.Add(room);
                        taskSrouce.SetResult(true);
                    });
                    
                }
                else
                {
                    UserDataManager.AsyncContext.RoomLoadTask = null;
                    UserDataManager.MainView.LogView.AddMessage("ルームに入れませんでした。");
                    taskSrouce.SetResult(false);
                }

            }, false);

            return taskSrouce.Task;
        }

        public void Create()
        {
            // As with joining, RoomLoadTask is replaced before the create request goes out. The
            // method returns nothing, so success is not reported here.
            UserDataManager.AsyncContext.RoomLoadTask = new TaskCompletionSource<bool>();
            RoomMessage message = new RoomMessage()
            {
                Type = RoomMessageType.Create,
                Name = Name,
                Password = Password,
                MaxCount = MaxCount,
                IsSession = IsSession
            };

            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }

        public void Edit()
        {
            // The check uses the current room's participant count and is strict: with 4
            // characters, a MaxCount of 3 is rejected and logged without sending, while 4 is
            // accepted.
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Characters.Count > MaxCount)
            {
                UserDataManager.MainView.LogView.AddMessage("現在の参加者数より少なくすることはできません。");
                return;
            }


            RoomMessage message = new RoomMessage()
            {
                Type = RoomMessageType.Change,
                Name = Name,
                Password = Password,
                MaxCount = MaxCount,
                OwnerId = OwnerId
            };

            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }

        public void SetCharacterChangedEvent()
        {
            // Removing first makes repeated calls leave exactly one subscription, because removing
            // a handler that is not attached does nothing.
            Characters.CollectionChanged -= Characters_CollectionChanged;
            Characters.CollectionChanged += Characters_CollectionChanged;
        }

        public Task<IEnumerable<Character>> LoadFromRoomId()
        {
            // For the room the user is in, the already loaded Characters is returned without a
            // server request.
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null && Id == UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Id)
            {
                return TaskUtility.AsTask(Characters.AsEnumerable());
            }
            else
            {
                TaskCompletionSource<IEnumerable<Character>> taskSource = new TaskCompletionSource<IEnumerable<Character>>();

                UserDataManager.QuestNotesClient.GetRoomCharacterAsync(Id, new Action<IEnumerable<string>>((p) =>
                {
                    // A null id list from the server completes the task with null rather than an
                    // empty sequence, so callers must check for null.
                    if (p == null)
                    {
                        taskSource.SetResult(null);
                        return;
                    }

                    IEnumerable<Task<Character>> tasks = p.Select((characterId) => DataContainerManager.CharacterContainer.GetOrLoadAsync(characterId));
                    UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled((p2) =>
                    {

                        // The fetched characters replace Characters with a new collection, and
                        // that same collection is the task's result.
                        Characters = tasks.Select((caracterTask) => caracterTask.Result).ToObservableCollection();

                        taskSource.SetResult(Characters);
                    });

                }));

                return taskSource.Task;
            }
        }

        /// <summary>
        /// Only Add and Remove events produce messages, one per affected character; Replace, Move
        /// and Reset events are ignored.
        /// </summary>
        private void Characters_CollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == global::System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (Character character in e.NewItems)
                {
                    string message = character.Name + "が参加しました。";
                    UserDataManager.MainView.RoomView.AddMessage(message);
                }
            }
            else if (e.Action == global::System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (Character character in e.OldItems)
                {
                    string message = character.Name + "が離脱しました。";
                    UserDataManager.MainView.RoomView.AddMessage(message);
                }
            }
        }
    }
}
