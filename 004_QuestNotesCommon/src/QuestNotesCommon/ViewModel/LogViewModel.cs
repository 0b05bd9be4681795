/*
 * Backs one chat input and log pane, with behaviour chosen by the BroadcastType its constructor
 * receives. A Room view tracks the room's characters as Attendees. A one-to-one view holds its
 * partner's id plus the player's own id. Writing status is computed from those attendees or from
 * the scene. Target either names a private recipient or, when it starts with "/", selects a script
 * command from ChatCommandList. SendMessage and SendStampMessage route input to a command, a
 * private message or a broadcast. Public Board chat is throttled through _lastPublicChatDateTime,
 * and the Create methods turn received logs into display fragments.
 */
#pragma warning disable 109

using System;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using System.Collections.ObjectModel;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;
using System.Collections.Generic;
using System.Linq;

using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Command.ScriptCommand;
using QuestNotesCommon.Extend;
using System.Collections.Specialized;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.View;
using QuestNotesCommon.Dependency;
using System.Runtime.Serialization;



namespace QuestNotesCommon.ViewModel
{
    public class LogViewModel : StructuralObjectBase
    {
        public const string ForbiddenMeesage = "現在チャットが禁止されています";

        /// <summary>
        /// Built once by SetDefaultCommandList before any recipient names exist, so these entries
        /// always occupy the first slots of TargetList. SendPrivateMessage relies on its Count when
        /// trimming.
        /// </summary>
        private ObservableCollection<string> _defaultCommandLsit;
        /// <summary>
        /// Null until the first Board chat passes CanPublicChat; after that it holds the time of
        /// the last allowed Board chat.
        /// </summary>
        private DateTime? _lastPublicChatDateTime;

        /// <summary>
        /// Cap on TargetList entries, counting the default commands as well as remembered names.
        /// </summary>
        private const int MaxTargetCount = 10;

        /// <summary>
        /// Measured in seconds.
        /// </summary>
        private const int PublicChatInterval = 10;
        [Bindable]
        public ObservableCollection<string> TargetList { get; private set; }
        [Bindable]
        public ObservableCollection<Attendee> Attendees { get; set; }

        public QuestNotesCommon.Message.BroadcastType BroadcastType { get; set; }

        public string FaceId { get; set; }

        /// <summary>
        /// Party and Board views read every scene character except the player's own. Any other view
        /// reads only its Attendees list.
        /// </summary>
        private IEnumerable<string> GetWritingCharacterIds()
        {
            if (BroadcastType == BroadcastType.Party || BroadcastType == BroadcastType.Board)
            {
                return UserDataManager.Scene.GetCharacters().Where(p=>p.Id != UserDataManager.Character.Id).Where(p=>p.IsWriting).Select(p=>p.Id);
            }
            else
            {
                return this.Attendees.Where(p => p.IsWriting).Select(p => p.CharacterId);
            }
        }

        [Bindable]
        public string WritingStatusText { 
            get{
                var writingIds = GetWritingCharacterIds();
                // With three or more writers, a generic phrase replaces the names. With one or
                // two, their names are joined. Ids missing from CharacterContainer are mapped to
                // null and filtered out; if every id is missing, only the suffix remains.
                if (writingIds.Count() > 2)
                {
                    return "複数人が入力中です。";
                }
                else if (writingIds.Count() > 0)
                {
                    var status = writingIds
                        .Select(p =>
                            {
                                var character = DataContainerManager.CharacterContainer.Get(p);

                                if (character == null)
                                {
                                    return null;
                                }

                                return character.Name.RemoveIf(12);
                            }
                        )
                        .WithoutNull();

                    return string.Join(", ", status) + "が入力中です。";
                }
                else
                {
                    return "";
                }  
            }
            // Empty so bindings may write without effect; the value is always recomputed from the
            // writers.
            set{}
        }

        /// <summary>
        /// Lets callers refresh the status when writing state changes on characters this view does
        /// not observe, such as scene characters in Party or Board views.
        /// </summary>
        public void UpdateWritingStatus()
        {
            RaisePropertyChanged(Capitalize.With("WritingStatusText"));
        }

        string TextField;
        [Bindable]
        public string Text { 
            get{return TextField;} 
            set{
                if (TextField != value)
                {
                    TextField = value;
                    RaisePropertyChanged(Capitalize.With("Text"));
                }
            } 
        }

        public string DefaultTargetCharacterId { get; set; }

        /// <summary>
        /// Resolves the partner's display name. Returns null when the id is empty or not found in
        /// CharacterContainer. Sends in a PersonalGlobal view copy this value into Target.
        /// </summary>
        public string DefaultTarget {
            get {
                if (string.IsNullOrEmpty(DefaultTargetCharacterId))
                {
                    return null;
                }

                var character = DataContainerManager.CharacterContainer.Get(DefaultTargetCharacterId);
                if (character == null)
                {
                    return null;
                }

                return character.Name;
            }
        }

        string TargetField;
        [DataMember]
        public string Target { 
            get{return TargetField;} 
            set{
                if (TargetField != value)
                {
                    TargetField = value;
                    RaisePropertyChanged(Capitalize.With("Target"));
                }

                // Sits outside the change check, so the tutorials are requested on every
                // assignment of a "/" value, even an unchanged one.
                if (!string.IsNullOrEmpty(value) && value.StartsWith("/")){
                    TutorialUtility.ShowTutorial(TutorialType.ChatCommand);
                    // The constructor assigns Target an empty string before ChatCommandList
                    // exists; that value skips this branch, so the null list is never read.
                    var currentCommand = GetSelectedScriptCommand();
                    if (currentCommand != null)
                    {
                        TutorialUtility.ShowTutorial(currentCommand);
                    }

                }
            } 
        }

        /// <summary>
        /// Chains to the Room type constructor first, so Attendees exists before characters are
        /// added.
        /// </summary>
        public LogViewModel(Room room):this(BroadcastType.Room)
        {
            
            foreach(Character character in room.Characters)
            {
                AddAttendee(character.Id);
            }
            
            // Only Add and Remove actions are handled; any other collection change leaves
            // Attendees as it is. The handler is held by the room's collection for as long as that
            // collection lives.
            room.Characters.CollectionChanged += (s, e) =>
            {                
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach(var character in e.NewItems.OfType<Character>())
                    {
                        AddAttendee(character.Id);
                    }
                }
                
                
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {        
                    foreach(var item in e.OldItems.OfType<Character>())
                    {
                        // Attendees are matched by character id, not by reference.
                        var target = Attendees.Where(p=>p.CharacterId == item.Id).FirstOrDefault();
                        if (target != null)
                        {
                            Attendees.Remove(target);
                        }
                    }            
                    RaisePropertyChanged(Capitalize.With("WritingStatusText"));
                }
            };

            
        }

        /// <summary>
        /// Every attendee's property change is relayed as a WritingStatusText change, keeping the
        /// bound status text current. No duplicate check is made on the id.
        /// </summary>
        private void AddAttendee(string characterId)
        {
            var attendee = new Attendee(characterId);

            attendee.PropertyChanged += (s, e) =>
            {
                RaisePropertyChanged(Capitalize.With("WritingStatusText"));
            };

            Attendees.Add(attendee);
        }

        /// <summary>
        /// Adds the partner and then the player, so both sides' writing flags feed the status text.
        /// </summary>
        public LogViewModel(string characterId)
            : this(BroadcastType.PersonalGlobal)
        {
            DefaultTargetCharacterId = characterId;
            AddAttendee(characterId);
            AddAttendee(UserDataManager.Character.Id);
        }

       

        /// <summary>
        /// BroadcastType must be set before SetDefaultCommandList, which branches on it. The
        /// default list must be filled before SetTargetItem copies it. ChatCommandList keeps only
        /// the commands whose CanUse accepts this type.
        /// </summary>
        public LogViewModel(BroadcastType type)
        {
            this.Text = "";
            this.Target = "";

            this.TargetList = new ObservableCollection<string>();
            this.Attendees = new ObservableCollection<Attendee>();

            this.BroadcastType = type;

            SetDefaultCommandList();

            SetTargetItem();
            this.ChatCommandList = ChatCommandUtility.GetChatCommandList().Where(p => p.CanUse(type)).ToList();
            
        }

        /// <summary>
        /// Board gets /party, /notice, /dice. Room gets /notice, /dice, /leave. Every other type
        /// gets /notice and /dice.
        /// </summary>
        void SetDefaultCommandList()
        {
            _defaultCommandLsit = new ObservableCollection<string>();

            if (BroadcastType == BroadcastType.Board)
            {
                _defaultCommandLsit.Add("/party");
            }

            _defaultCommandLsit.Add("/notice");
            _defaultCommandLsit.Add("/dice");

            if (BroadcastType == BroadcastType.Room)
            {
                _defaultCommandLsit.Add("/leave");
            }
        }

        void SetTargetItem()
        {
            foreach (var item in _defaultCommandLsit)
            {
                this.TargetList.Add(item);
            }
        }

        /// <summary>
        /// Sends a Write notification when a chat script command is selected, or when Target is
        /// empty or the partner's own name. isEmptyText marks it as a cancel. The /party command
        /// redirects the notice to Party, and a one-to-one view addresses it to the partner's id.
        /// </summary>
        public void SendWriteingMessage(bool isEmptyText) { 
            
            var scriptCommand = this.GetSelectedScriptCommand() as IChatScriptCommand;

            bool isOtherLogView = string.IsNullOrEmpty(this.Target) || this.Target == DefaultTarget;

            if (scriptCommand != null || isOtherLogView)
            {
                var writeMessage = new NotifyMessage();
                writeMessage.NotifyType = NotifyType.Write;
                writeMessage.IsCancel = isEmptyText;
                writeMessage.BroadcastType = BroadcastType;

                if (scriptCommand is PartyScriptCommand)
                {
                    writeMessage.BroadcastType = BroadcastType.Party;
                }

                if (BroadcastType == BroadcastType.PersonalGlobal)
                {
                    writeMessage.Target = DefaultTargetCharacterId;
                }

                UserDataManager.QuestNotesClient.SendMessage(writeMessage);  
            } 

        }

        /// <summary>
        /// Returns true for every non-Board view, during a quest, or when isolated by party.
        /// Otherwise the first call records the current time and allows the chat. For example, with
        /// the last allowed chat at 12:00:00, a call at 12:00:08 returns false and keeps the stamp.
        /// A call at 12:00:11 returns true and moves the stamp. Exactly ten seconds is still
        /// refused, because the comparison is strict.
        /// </summary>
        bool CanPublicChat()
        {
            if (BroadcastType != BroadcastType.Board)
            {
                return true;
            }


            if (UserDataManager.IsInQuest())
            {
                return true;
            }

            if (UserDataManager.BoardData.IsIsolatedByParty)
            {
                return true;
            }

            if (!_lastPublicChatDateTime.HasValue)
            {
                _lastPublicChatDateTime = DateTime.Now;
                return true;
            }

            if ((DateTime.Now - _lastPublicChatDateTime.Value).TotalSeconds > PublicChatInterval)
            {
                _lastPublicChatDateTime = DateTime.Now;
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// A passing throttle check records a send time, so this should run only when a message
        /// will actually go out. The friend check applies only to views with a partner id, and it
        /// is skipped when direct chat from anyone is enabled.
        /// </summary>
        bool ValidateChat()
        {
            

            if (!CanPublicChat())
            {
                UserDataManager.MainView.LogView.AddMessage(string.Format("（クエスト中を除く）パブリックボードでのチャットは{0}秒ごとに発言できます。", PublicChatInterval));
                return false;
            }

            if (!string.IsNullOrEmpty(this.DefaultTargetCharacterId) && 
                !UserDataManager.ConfigData.IsEnabledDirectChatFromAnyone &&
                UserDataManager.Character.CharacterBase.PlayerCharacter.GetFriendCharacter(this.DefaultTargetCharacterId) == null)
            {
                
                var message = "フレンド以外とはトークをしない設定になっています。(Configから変更できます。)";
                // The dialog task is not awaited; the method returns false at once.
                DependencyUtility.Current.ShowNotifyTaskAsync(message , NotifyWindowButton.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// In a one-to-one view the partner's name is put into Target, so the stamp goes privately.
        /// Otherwise a non-empty Target is treated as a recipient name, and an empty one broadcasts
        /// on this view's type.
        /// </summary>
        public void SendStampMessage(string id)
        {
            if (!ValidateChat())
            {
                return;
            }

            if (BroadcastType == BroadcastType.PersonalGlobal)
            {
                this.Target = DefaultTarget;
            }           


            var message = new StampChatMessage();
            message.StampId = id;

            message.BroadcastType = BroadcastType;

            if (!string.IsNullOrEmpty(this.Target))
            {
                ChatCommandUtility.SendPrivateChatMessageByName(message, this.Target);
            }
            else
            {
                UserDataManager.QuestNotesClient.SendMessage(message);
            }

        }
        /// <summary>
        /// Every early return keeps Text, so the input survives a refused send. Only completed
        /// paths, including the empty-text notice, clear it. A selected command is invoked even
        /// when Text is empty.
        /// </summary>
        public void SendMessage()
        {
            

            var currentCommand = this.GetSelectedScriptCommand();


            if (currentCommand != null)
            {
                // Only commands flagged IsPublicRestricted share the Board throttle.
                if (currentCommand.IsPublicRestricted && !CanPublicChat())
                {
                     UserDataManager.MainView.LogView.AddMessage(string.Format("（クエスト中を除く）パブリックボードでのチャットは{0}秒ごとに発言できます。", PublicChatInterval));
                    return;
                }
                
                
                currentCommand.Invoke(GetActualText(Text), this.BroadcastType, DefaultTargetCharacterId);
            }
            else if (!string.IsNullOrEmpty(Text))
            {       
                // A "/" target that matched no command also reaches this branch and is used as a
                // recipient name.
                if (!string.IsNullOrEmpty(this.Target))
                {
                    // Room views refuse private chat here.
                    if (BroadcastType == BroadcastType.Room)
                    {
                        UserDataManager.MainView.LogView.AddMessage("ここから個別チャットは送信できません。");
                        return;
                    }

                    // Unlike ValidateChat, this check looks the friend up by the typed name rather
                    // than by partner id.
                    if (!UserDataManager.ConfigData.IsEnabledDirectChatFromAnyone &&
                        UserDataManager.Character.CharacterBase.PlayerCharacter.GetFriendCharacterFromName(this.Target) == null)
                    {

                        var message = "フレンド以外とはトークをしない設定になっています。(Configから変更できます。)";
                        DependencyUtility.Current.ShowNotifyTaskAsync(message , QuestNotesCommon.View.NotifyWindowButton.OK);
                        
                        
                        return;
                    }

                    SendPrivateMessage(Text);

                }
                else
                {
                    // In a PersonalGlobal view Target is normally empty, so one-to-one messages
                    // pass here and SendChatMessage turns them into private sends.
                    if (!ValidateChat())
                    {
                        return;
                    }

                    

                    SendChatMessage();
                }
                
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("テキストを入力してください");
            }

            this.Text = "";
            
        }

        public void OnRead()
        {
            // Only one-to-one views keep talk history, keyed by the partner's id.
            if (this.BroadcastType == BroadcastType.PersonalGlobal)
            {
                UserDataManager.TalkHistory.Read(DefaultTargetCharacterId);
            }
        }

        private string GetActualText(string text)
        {
            // Every outgoing text goes through this, so the selected FaceId travels with the
            // content.
            return ChatCommandUtility.GetTextWithFaceId(FaceId , text);
        }

        /// <summary>
        /// Board and Room set their own ChatMessageType. PersonalGlobal sets Target to the
        /// partner's name and sends privately. Any other type broadcasts with ChatMessageType left
        /// at its default value.
        /// </summary>
        void SendChatMessage()
        {
            var message = new ChatMessage();
            message.Content = GetActualText(Text);
            message.BroadcastType = this.BroadcastType;

            if (this.BroadcastType == BroadcastType.Board)
            {
                message.ChatMessageType = ChatMessageType.Board;
            }
            else if (this.BroadcastType == BroadcastType.Room)
            {
                message.ChatMessageType = ChatMessageType.Room;
            }
            else if (BroadcastType == BroadcastType.PersonalGlobal)
            {
               this.Target = DefaultTarget;
               SendPrivateMessage(Text);
               return;
            }


            UserDataManager.QuestNotesClient.SendMessage(message);

            
            

            
        }

        /// <summary>
        /// Target is lower-cased before comparison, so "/Dice" matches only a command whose
        /// ToString yields "/dice". The first match wins, and no match returns null.
        /// </summary>
        public IScriptCommand GetSelectedScriptCommand()
        {
            if (!string.IsNullOrEmpty(this.Target) && this.Target.StartsWith("/"))
            {
                string chatCommandText = this.Target.ToLower();
                return ChatCommandList.Where(p => p.ToString() == chatCommandText).FirstOrDefault();
            }

            return null;
        }

        public List<IScriptCommand> ChatCommandList { get; set; }

        public MessageLog LastDefaultMessageLog { get; set; }

        /// <summary>
        /// The recipient name is remembered in TargetList after sending. Past MaxTargetCount, the
        /// entry at index default count + 1 is removed. For example, a Board view has three
        /// defaults at indexes 0–2; the eleventh entry triggers RemoveAt(4), so the name at index 3
        /// is kept.
        /// </summary>
        void SendPrivateMessage(string content)
        {
            ChatCommandUtility.SendPrivateChatMessageByName(new ChatMessage()
            {
                BroadcastType = BroadcastType.PersonalGlobal,
                ChatMessageType = ChatMessageType.Private,
                Content = GetActualText(content)
            } , this.Target);

            if (!this.TargetList.Contains(this.Target))
            {
                this.TargetList.Add(this.Target);

                if (this.TargetList.Count > MaxTargetCount)
                {
                    this.TargetList.RemoveAt(this._defaultCommandLsit.Count + 1);
                }
            }

            
        }

        /// <summary>
        /// A PublicChat or Board log with the same type and character id as LastDefaultMessageLog
        /// is indented by eight spaces instead of repeating the speaker's face and name. The caller
        /// maintains LastDefaultMessageLog, and both logs need a non-null Character.
        /// </summary>
        public FragmentCollection CreateDefaultLogFramgmentsWithLastMessage(MessageLog log)
        {
            if (LastDefaultMessageLog != null)
            {
                if ((log.Type == ChatMessageType.PublicChat || log.Type == ChatMessageType.Board) &&
                    log.Type == LastDefaultMessageLog.Type &&
                    log.Character.Id == LastDefaultMessageLog.Character.Id)
                {
                    var collection = new FragmentCollection(log.Fragments);
                    collection.Insert(0, new TextFragment() { Text = "        " });
                    return collection;
                }
            }

            return CreateDefaultLogFramgments(log);
        }

        /// <summary>
        /// A Notice is wrapped as "Name (" … ")". PublicChat and Board get a "Name : " prefix,
        /// preceded by the face image when one is set, since the image is inserted at index 0
        /// afterwards. Dice gets a name prefix, and every other type is returned as its own
        /// fragments.
        /// </summary>
        public FragmentCollection CreateDefaultLogFramgments(MessageLog log)
        {
            var collection = new FragmentCollection(log.Fragments);
            if (log.Type == ChatMessageType.Notice)
            {
                collection.Insert(0, new TextFragment() { Text = log.Character.Name + " (" });
                collection.Add(new TextFragment() { Text = ")" });
            }
            else if (log.Type == ChatMessageType.PublicChat || log.Type == ChatMessageType.Board)
            {
                collection.Insert(0, new TextFragment() { Text = log.Character.Name + " : " });

                if (!string.IsNullOrEmpty(log.Character.ActualFaceImage))
                {
                    collection.Insert(0, new ImageFragment() { Type = "url", Url = log.Character.ActualFaceImage });
                }
            }
            else if (log.Type == ChatMessageType.Dice)
            {
                collection.Insert(0, new TextFragment() { Text = log.Character.Name + "のダイスロール : " });
            }

            return collection;
        }
    }
}
