/*
 * Holds one player's saved state and the client-side actions that player can take. The saved state
 * covers experience, energy, CP, money, login data, friends and several string fields that hold
 * encoded data. Most setters raise change notifications only when the value really changes, and
 * some also notify the computed properties that depend on them. The CurrentScenarioId, LastLogin
 * and LoginStatus setters call RefreshMessage, which rebuilds the login and friend-state display
 * strings. Each action method checks global state in UserDataManager, may show a modal OK/Cancel
 * dialog, then sends a message through QuestNotesClient and writes a line to the log view. Three
 * properties are typed views over string fields: LicenseData over License, CharacterSourceList
 * over SourceList, and PhraseDictionary over Phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// IsReference makes the data contract serializer keep object identity, so a graph where
    /// friends point back at player characters is written once per object. Because the class has a
    /// DataContract, only members marked DataMember are part of the contract; computed members such
    /// as CP, LoginStatus and the message strings are left out.
    /// </summary>
    [DataContract(IsReference = true)]
    public class PlayerCharacter : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        public const int EnegyMax = 5;
        public const int EnegyRecoveryHour = 12;

        //現在の経験値
        private int ExperienceField;
        //現在のエネジー
        private int EnergyField;
        //現在の消費CP
        private int UsedCPField;
        //参加中のシナリオのID
        private string CurrentScenarioIdField;
        //最終ログイン日
        private System.Nullable<System.DateTime> LastLoginField;
        //プライベートに参加しているか
        private bool IsInPrivateField;

        /// <summary>
        /// Creates the friend and scenario collections up front so callers can Add to them without
        /// a null check. It also starts all six personality stats at 50.
        /// </summary>
        public PlayerCharacter()
        {
            CharacterFriend = new System.Collections.ObjectModel.ObservableCollection<CharacterFriend>();
            CharacterFriendFrom = new System.Collections.ObjectModel.ObservableCollection<CharacterFriend>();
            CharacterScenario = new List<QuestNotesCommon.Model.Entity.CharacterScenario>();
            Personality = 50;
            Devotedly = 50;
            Sensibility = 50;
            Seriously = 50;
            Movement = 50;
            Courtesy = 50;
        }

        /// <summary>
        /// AddFriendCharacter, RemoveFriend, GetFriendCharacter and RefreshFriendStateMessage all
        /// compare this Id against PlayerCharacterTarget.Id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// An empty string counts as no request, the same as null.
        /// </summary>
        public bool IsNavigateRequesting()
        {
            return !string.IsNullOrEmpty(this.NavigateRequest);
        }

        /// <summary>
        /// NextRequireExperience is announced only when CharacterBase is set, because its getter
        /// passes CharacterBase to Level.GetRequireExperience.
        /// </summary>
        [DataMember]
        public int Experience
        {
            get
            {
                return ExperienceField;
            }
            set
            {
                if ((this.ExperienceField != value))
                {
                    this.ExperienceField = value;
                    RaisePropertyChanged(Capitalize.With("Experience"));
                    if (CharacterBase != null)
                    {
                        RaisePropertyChanged(Capitalize.With("NextRequireExperience"));
                    }
                }
            }
        }

        [DataMember]
        public int Energy
        {
            get
            {
                return EnergyField;
            }
            set
            {
                if ((this.EnergyField != value))
                {
                    this.EnergyField = value;
                    RaisePropertyChanged(Capitalize.With("Energy"));
                }
            }
        }

        /// <summary>
        /// CP is not stored. The getter returns the remaining CP from Level.GetRemainCP, or 0 when
        /// CharacterBase is null. The setter turns the remaining amount back into UsedCP, measured
        /// against the maximum for the level. For example, if Level.GetMaxCP gives 30 for the
        /// current level, setting CP to 12 stores UsedCP as 18. With no CharacterBase the setter
        /// does nothing.
        /// </summary>
        [PhoneGapSharpCore.Json.Bindable, XmlIgnore]
        public int CP
        {
            get
            {
                if (CharacterBase == null)
                {
                    return 0;
                }
                return Level.GetRemainCP(this);

            }
            set
            {
                if (CharacterBase == null)
                {
                    return;
                }
                int MaxCP = Level.GetMaxCP(this.CharacterBase.Level);
                this.UsedCP = MaxCP - value;
            }
        }

        /// <summary>
        /// The setter has no equality check, so every assignment raises both CP and UsedCP. This
        /// refreshes anything bound to CP even when the value is the same.
        /// </summary>
        [DataMember]
        public int UsedCP
        {
            get
            {
                return UsedCPField;
            }
            set
            {
                this.UsedCPField = value;
                RaisePropertyChanged(Capitalize.With("CP"));
                RaisePropertyChanged(Capitalize.With("UsedCP"));
            }
        }

        [DataMember]
        public int Devotedly { get; set; }
        [DataMember]
        public int Personality { get; set; }
        [DataMember]
        public int Movement { get; set; }
        [DataMember]
        public int Seriously { get; set; }
        [DataMember]
        public int Courtesy { get; set; }
        [DataMember]
        public int Sensibility { get; set; }
        
        [DataMember]
        public string EventPosition { get; set; }
        /// <summary>
        /// A change also runs RefreshMessage, because the friend-state text shows an in-scenario
        /// label whenever this id is set.
        /// </summary>
        [DataMember]
        public string CurrentScenarioId
        {
            get
            {
                return CurrentScenarioIdField;
            }
            set
            {
                if ((this.CurrentScenarioIdField != value))
                {
                    this.CurrentScenarioIdField = value;
                    RaisePropertyChanged(Capitalize.With("CurrentScenarioId"));
                    RefreshMessage();
                }
            }
        }
        [DataMember]
        public string License { get; set; }

        /// <summary>
        /// Holds face ids as one comma-separated string. Null or empty gives an empty list.
        /// Otherwise the string is split on commas, so "a,,b" gives three entries, the middle one
        /// empty.
        /// </summary>
        [DataMember]
        public string TempFaceIds { get; set; }
        public IEnumerable<string> GetTempFaceIds()
        {
            if (string.IsNullOrEmpty(TempFaceIds))
            {
                return new List<string>();
            }
            return TempFaceIds.Split(',');
        }
        /// <summary>
        /// Index 0 always returns "0", whatever is stored. Any other index returns the stored
        /// entry. It returns "" when the index is past the end, is negative, or points at an empty
        /// entry. For example, with "x,y,z", index 2 gives "z" and index 5 gives "".
        /// </summary>
        public string GetTempFaceIdAt(int index)
        {
            if (index == 0)
            {
                return "0";
            }
            var values = GetTempFaceIds();
            var result = values.ElementAtOrDefault(index);
            if (string.IsNullOrEmpty(result))
                return "";
            return result;
        }
        /// <summary>
        /// Pads the list with empty entries until the index exists, then writes the value and joins
        /// the list again. For example, with "a" (one entry) and index 3, the loop adds 3 - 1 + 1 =
        /// 3 blanks, giving "a,,,v". A negative index skips the padding, and the List indexer
        /// throws.
        /// </summary>
        public void SetTempFaceIdAt(int index, string value)
        {
            var values = GetTempFaceIds().ToList();
            if (values.Count < index+1)
            {
                var preCount = values.Count;
                for (int i = 0; i < index - preCount + 1; i++)
                {
                    values.Add("");
                }
            }
            values[index] = value;
            TempFaceIds = string.Join(",", values);
        }

        /// <summary>
        /// Role is the stored string. RoleType is an unserialized typed view over it: it reads
        /// through EnumUtility.ToEnum and writes the enum name back into Role. Neither raises
        /// change notifications.
        /// </summary>
        [DataMember]
        public string Role { get; set; }
        [JsonIgnore, IgnoreDataMember, XmlIgnore, Bindable]
        public RoleType RoleType
        {
            get { return EnumUtility.ToEnum<RoleType>(Role); }
            set { Role = value.ToString(); }
        }
        [DataMember]
        public string HomePoint { get; set; }
        [DataMember]
        public int TempExperience { get; set; }
        [DataMember]
        public string InvitingCharacterId { get; set; }
        [DataMember]
        public string QuestEnterBoardId { get; set; }
        [DataMember]
        public Nullable<int> NavigateRequestLocationX { get; set; }
        [DataMember]
        public Nullable<int> NavigateRequestLocationY { get; set; }
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string RoomId { get; set; }
        [DataMember]
        public string Phrase { get; set; }
        /// <summary>
        /// Compares the nullable values by hand: they count as different if only one has a value,
        /// or if both have values that differ. A change also announces LoginStatus, because that
        /// getter reads LastLogin, and then rebuilds the display messages.
        /// </summary>
        [DataMember]
        public System.Nullable<System.DateTime> LastLogin
        {
            get
            {
                return LastLoginField;
            }
            set
            {
                System.Nullable<System.DateTime> oldValue = this.LastLoginField;
                if ((oldValue.HasValue != value.HasValue ||
                            (oldValue.HasValue
                            && (oldValue.Value != value.Value))))
                {
                    this.LastLoginField = value;
                    RaisePropertyChanged(Capitalize.With("LastLogin"));
                    RaisePropertyChanged(Capitalize.With("LoginStatus"));
                    RefreshMessage();
                }
            }
        }
        /// <summary>
        /// Holds the LoginStatus enum as an integer. ChangeLoginStatus sends this number to the
        /// server as its string form.
        /// </summary>
        [DataMember]
        public int Status { get; set; }
        /// <summary>
        /// When LastLogin has a value, the getter returns Offline no matter what Status holds.
        /// Otherwise it converts Status. The setter compares against the getter, so setting Offline
        /// while LastLogin has a value writes nothing.
        /// </summary>
        [PhoneGapSharpCore.Json.Bindable, XmlIgnore]
        public QuestNotesCommon.Enums.LoginStatus LoginStatus
        {
            get
            {
                if (this.LastLogin.HasValue)
                {
                    return QuestNotesCommon.Enums.LoginStatus.Offline;
                }
                return QuestNotesCommon.Utility.EnumUtility.ToEnum<QuestNotesCommon.Enums.LoginStatus>(Status);
            }
            set
            {
                if (LoginStatus != value)
                {
                    this.Status = (int)value;
                    RaisePropertyChanged(Capitalize.With("Status"));
                    RaisePropertyChanged(Capitalize.With("LoginStatus"));
                    this.RefreshMessage();
                }
            }
        }
        /// <summary>
        /// A null LastLogin marks the character as currently logged in. GetFriendCharacter and the
        /// LoginStatus getter follow the same rule.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public bool IsLogin { get { return !LastLogin.HasValue; } }
        [IgnoreDataMember, XmlIgnore]
        public bool IsAutoGenrated { get; set; }

        [DataMember]
        public bool IsInPrivate 
        {
            get
            {
                return IsInPrivateField;
            }
            set
            {
                if ((this.IsInPrivateField != value))
                {
                    this.IsInPrivateField = value;
                    RaisePropertyChanged(Capitalize.With("IsInPrivate"));
                }
            }
        }

        /// <summary>
        /// CP, Experience and RefreshFriendStateMessage all allow this to be null.
        /// NextRequireExperience and the name lookups in the friend methods read it directly.
        /// </summary>
        [DataMember, XmlIgnore]
        public virtual CharacterBase CharacterBase { get; set; }

        [DataMember, XmlIgnore]
        public virtual System.Collections.ObjectModel.ObservableCollection<QuestNotesCommon.Model.Entity.CharacterFriend> CharacterFriend { get; set; }
        [DataMember, XmlIgnore]
        public virtual System.Collections.ObjectModel.ObservableCollection<QuestNotesCommon.Model.Entity.CharacterFriend> CharacterFriendFrom { get; set; }
        [DataMember, XmlIgnore]
        public virtual System.Collections.Generic.List<QuestNotesCommon.Model.Entity.CharacterScenario> CharacterScenario { get; set; }

        [DataMember, XmlIgnore]
        public Nullable<System.DateTime> LastQuestClearDate { get; set; }

        /// <summary>
        /// Display text that RefreshFriendStateMessage writes. It is only assigned while in client
        /// mode.
        /// </summary>
        private string FriendStateMessageField;
        [PhoneGapSharpCore.Json.Bindable, XmlIgnore]
        public string FriendStateMessage
        {
            get
            {
                return FriendStateMessageField;
            }
            set
            {
                if ((this.FriendStateMessageField != value))
                {
                    this.FriendStateMessageField = value;
                    RaisePropertyChanged(Capitalize.With("FriendStateMessage"));
                }
            }
        }


        /// <summary>
        /// Created on first use and bound to the License string through the lambda. LicenseData has
        /// no storage of its own and reads and writes through this wrapper.
        /// </summary>
        private SerializedProperty<LicenseData> _serializedLicenseData;
        SerializedProperty<LicenseData> SerializedLicenseData
        {
            get
            {
                if (_serializedLicenseData == null)
                {
                    _serializedLicenseData = new SerializedProperty<LicenseData>(this, () => this.License);
                }
                return _serializedLicenseData;
            }
        }
        [IgnoreDataMember, XmlIgnore]
        public LicenseData LicenseData
        {
            get { return SerializedLicenseData.Get(); }
            set { SerializedLicenseData.Set(value); }
        }


        /// <summary>
        /// Written only by RefreshLoginStatusMessage, from the text of the current LoginStatus.
        /// </summary>
        private string LoginStatusMessageField;
        [XmlIgnore, PhoneGapSharpCore.Json.Bindable]
        public string LoginStatusMessage
        {
            get
            {
                return LoginStatusMessageField;
            }
            set
            {
                if ((this.LoginStatusMessageField != value))
                {
                    this.LoginStatusMessageField = value;
                    RaisePropertyChanged(Capitalize.With("LoginStatusMessage"));
                }
            }
        }

        /// <summary>
        /// The Room setter always raises a notification, even when the same room is assigned again.
        /// </summary>
        private Room RoomField;
        [DataMember, XmlIgnore]
        public virtual Room Room
        {
            get
            {
                return RoomField;
            }
            set
            {
                this.RoomField = value;
                RaisePropertyChanged(Capitalize.With("Room"));
            }
        }
        [IgnoreDataMember, XmlIgnore]
        public virtual User User { get; set; }
        /// <summary>
        /// Has no backing field. Both the Money and TempMoney setters raise TotalMoney for it. For
        /// example, Money 100 and TempMoney 20 give 120.
        /// </summary>
        [XmlIgnore, PhoneGapSharpCore.Json.Bindable]
        public int TotalMoney { get { return Money + TempMoney; } }

        private Int32 TempMoneyField;
        [DataMember]
        public int TempMoney
        {
            get
            {
                return TempMoneyField;
            }
            set
            {
                if ((this.TempMoneyField.Equals(value) == false))
                {
                    this.TempMoneyField = value;
                    RaisePropertyChanged(Capitalize.With("TempMoney"));
                    RaisePropertyChanged(Capitalize.With("TotalMoney"));
                }
            }
        }
        private Int32 MoneyField;
        [DataMember]
        public int Money
        {
            get
            {
                return MoneyField;
            }
            set
            {
                if ((this.MoneyField.Equals(value) == false))
                {
                    this.MoneyField = value;
                    RaisePropertyChanged(Capitalize.With("Money"));
                    RaisePropertyChanged(Capitalize.With("TotalMoney"));
                }
            }
        }

        /// <summary>
        /// Change is tested by reference. An equal string held in a different instance still counts
        /// as a change and raises a notification.
        /// </summary>
        private string NavigateRequestField;
        [DataMember]
        public string NavigateRequest
        {
            get
            {
                return NavigateRequestField;
            }
            set
            {
                if ((object.ReferenceEquals(this.NavigateRequestField, value) != true))
                {
                    this.NavigateRequestField = value;
                    RaisePropertyChanged(Capitalize.With("NavigateRequest"));
                }
            }
        }

        /// <summary>
        /// Experience still needed, computed as the requirement for CharacterBase minus current
        /// Experience. For example, a requirement of 200 with Experience 150 gives 50.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public int NextRequireExperience
        {
            get
            {
                return Level.GetRequireExperience(this.CharacterBase) - this.Experience;
            }

        }
        Dictionary<PhraseType, string> _phraseDictionary;

        /// <summary>
        /// Built once from Phrase and then cached. It first tries JSON, then the data contract
        /// format, then falls back to an empty dictionary. Later assignments to Phrase are not read
        /// again. SavePhrase sends this cached dictionary.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public Dictionary<PhraseType, string> PhraseDictionary
        {
            get
            {
                if (_phraseDictionary != null)
                {
                    return _phraseDictionary;
                }
                var dic = SerializeUtility.DeserializeJson<Dictionary<PhraseType, string>>(this.Phrase);
                if (dic == null)
                {
                    dic = SerializeUtility.DeserializeDataContract<Dictionary<PhraseType, string>>(this.Phrase);
                }
                if (dic == null)
                {
                    dic = new Dictionary<PhraseType, string>();
                }
                _phraseDictionary = dic;
                return dic;
            }
        }

        /// <summary>
        /// Left out of both JSON and the data contract. It is the storage string behind
        /// CharacterSourceList.
        /// </summary>
        [IgnoreDataMember, JsonIgnore]
        public string SourceList { get; set; }

        /// <summary>
        /// Created on first use and bound to SourceList through the lambda, so CharacterSourceList
        /// reads and writes that string.
        /// </summary>
        private SerializedObservableListProperty<CharacterSource> _serializeCharacterSourceList;
        SerializedObservableListProperty<CharacterSource> SerializedCharacterSourceList
        {
            get
            {
                if (_serializeCharacterSourceList == null)
                {
                    _serializeCharacterSourceList = new SerializedObservableListProperty<CharacterSource>(this, () => this.SourceList);
                }
                return _serializeCharacterSourceList;
            }
        }
        [IgnoreDataMember, XmlIgnore]
        public System.Collections.ObjectModel.ObservableCollection<QuestNotesCommon.Model.Character.CharacterSource> CharacterSourceList
        {
            get { return SerializedCharacterSourceList.Get(); }
            set { SerializedCharacterSourceList.Set(value); }
        }
        /// <summary>
        /// 強制シンクレベルを設定する
        /// </summary>
        /// <param name="level">0で強制シンク解除</param>
        public Task LevelSync(int level, bool requireConfirm = true)
        {
            // Three checks run in order, and each logs a reason and returns TaskUtility.False. The
            // board must be isolated by party, no scenario may be in progress, and no active scene
            // may be running.
            if (UserDataManager.BoardData.IsIsolatedByParty == false)
            {
                var message = "パブリックボードではレベルシンクを変更できません。";
                UserDataManager.MainView.LogView.AddMessage(message);
                return TaskUtility.False;
            }
            if (string.IsNullOrEmpty(CurrentScenarioId) == false)
            {
                var message = "シナリオに参加中はレベルシンクを変更できません。";
                UserDataManager.MainView.LogView.AddMessage(message);
                return TaskUtility.False;
            }
            if (UserDataManager.IsActiveScene)
            {
                var message = "アクティブシーンの間はレベルシンクを変更できません。";
                UserDataManager.MainView.LogView.AddMessage(message);
                return TaskUtility.False;
            }
            // Starts as an already-completed true. When no confirmation is asked, the continuation
            // goes straight to sending.
            Task<bool?> task = TaskUtility.AsTask<bool?>(true);
            if (requireConfirm)
            {
                // The prompt shows the target level and its maximum CP. For level 0, which the
                // summary says releases the sync, the prompt switches to a release question.
                var maxCP = Level.GetMaxCP(level);
                var message = string.Format("LV{0}({1}CP)にレベルシンクしますか？", level, maxCP);
                if (level == 0)
                {
                    message = string.Format("レベルシンクを解除しますか？");
                }

                task = DependencyUtility.Current.ShowModalNotifyTaskAsync(message,
                    NotifyWindowButton.OKCancel, NotifyWindowType.Info);
            }
            // The returned task completes true only when the server reply callback of
            // SendReplyMessage runs. It completes false when the dialog does not return true.
            var taskSource = new TaskCompletionSource<bool>();

            task.ContinueWithOnDispatcher(p =>
            {
                // The result is a bool?, so a null result counts as not confirmed, the same as
                // Cancel.
                if (p.Result == true)
                {
                    var message = new LevelSyncMessage();
                    message.Level = level;
                    UserDataManager.QuestNotesClient.SendReplyMessage(message, () => taskSource.SetResult(true));
                }
                else
                {
                    taskSource.SetResult(false);
                }
            });

            return taskSource.Task;
        }

        public void Trade(Character character)
        {
            // During a quest, trades are limited to the party. A missing party, or a target the
            // party lookup does not find, stops with a log line. Otherwise the player confirms
            // that a trade is not undone by cancelling the quest. Outside a quest the invite goes
            // out directly.
            if (UserDataManager.IsInQuest())
            {
                //クエスト中はパーティーとのみ
                var party = UserDataManager.Character.Party;
                if (party == null || party.Character.Find(character.Id) == null)
                {
                    UserDataManager.MainView.LogView.AddMessage("クエスト中は、パーティー以外とのトレードはできません。");
                    return;
                }
                var message = "トレードしたデータはクエストをキャンセルしても復元しません。トレードを申請しますか？";
                DependencyUtility.Current.ShowModalNotifyTaskAsync(message,
                        NotifyWindowButton.OKCancel, NotifyWindowType.Info).ContinueWithIfOnDispatcher(p =>
                        {
                            //ここでIDや名前を通知しない
                            //ID名は共有していない為
                            InviteToTrade(character.Id);
                        });
            }
            else
            {
                //ここでIDや名前を通知しない
                //ID名は共有していない為
                InviteToTrade(character.Id);
            }
        }
        public void RemoveFriend(string characterId)
        {
            // The friend is found by the target's Id. Its name is read for the prompt before the
            // dialog. The local removal and the Delete message happen only inside the dialog
            // continuation.
            var friend = this.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == characterId).FirstOrDefault();
            var message = string.Format("{0}とのフレンドを解除しますか？", friend.PlayerCharacterTarget.CharacterBase.Name);
            DependencyUtility.Current.ShowModalNotifyTaskAsync(message,
                        NotifyWindowButton.OKCancel, NotifyWindowType.Info).ContinueWithIfOnDispatcher(p =>
                        {
                            this.CharacterFriend.Remove(friend);
                            UserDataManager.MainView.LogView.AddMessage("フレンドを解除しました。");
                            //ここでIDや名前を通知しない
                            //ID名は共有していない為
                            var deleteMessage = new FriendMessage();
                            deleteMessage.Operation = DataOperations.Delete;
                            deleteMessage.TargetId = characterId;
                            UserDataManager.QuestNotesClient.SendMessage(deleteMessage);
                        });
        }

        /// <summary>
        /// During a quest a kick is refused unless isForced is set. When hasConfirm is false, the
        /// dialog is skipped and the completed true task lets the continuation send right away.
        /// </summary>
        public void KickFromParty(string characterId, bool hasConfirm = true,bool isForced=false)
        {
            if (UserDataManager.IsInQuest() && isForced==false)
            {
                UserDataManager.MainView.LogView.AddMessage("クエスト中にパーティーをキックできません。");
                return;
            }
            Task<bool?> task = TaskUtility.AsTask<bool?>(true);
            if (hasConfirm)
            {
                var character = DataContainerManager.CharacterContainer.Get(characterId);
                var message = string.Format("{0}をパーティーからキックしますか？", character.Name);
                task = DependencyUtility.Current.ShowModalNotifyTaskAsync(message,
                        NotifyWindowButton.OKCancel, NotifyWindowType.Info);
            }
            task.ContinueWithIfOnDispatcher(p =>
            {
                var message = new KickMessage();
                message.TargetCharacterId = characterId;
                message.AttendType = AttendType.Party;
                UserDataManager.QuestNotesClient.SendMessage(message, true);
            });
        }

        /// <summary>
        /// Follows the same confirm-then-send pattern as KickFromParty, without the quest check,
        /// and targets AttendType.Room.
        /// </summary>
        public void KickFromRoom(string characterId, bool hasConfirm = true)
        {
            Task<bool?> task = TaskUtility.AsTask<bool?>(true);
            if (hasConfirm)
            {
                var character = DataContainerManager.CharacterContainer.Get(characterId);
                var message = string.Format("{0}をルームからキックしますか？", character.Name);
                task = DependencyUtility.Current.ShowModalNotifyTaskAsync(message,
                        NotifyWindowButton.OKCancel, NotifyWindowType.Info);
            }
            task.ContinueWithIfOnDispatcher(p =>
            {
                var message = new KickMessage();
                message.TargetCharacterId = characterId;
                message.AttendType = AttendType.Room;
                UserDataManager.QuestNotesClient.SendMessage(message, true);
            });
        }

        /// <summary>
        /// Finds the first friend whose CharacterBase name matches. It returns a new lightweight
        /// Character marked IsMini that carries only Id and CharacterBase, or null when nothing
        /// matches.
        /// </summary>
        public Character GetFriendCharacterFromName(string name)
        {
            var friend = this.CharacterFriend.Where(p => p.PlayerCharacterTarget.CharacterBase.Name == name).FirstOrDefault();
            if (friend != null)
            {
                return new Character() { Id = friend.PlayerCharacterTarget.Id, CharacterBase = friend.PlayerCharacterTarget.CharacterBase, IsMini = true };
            }
            return null;
        }

        /// <summary>
        /// Same as the name lookup but matched by Id. It also copies the login state, using the
        /// rule that a null LastLogin means logged in.
        /// </summary>
        public Character GetFriendCharacter(string characterId)
        {
            var friend = this.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == characterId).FirstOrDefault();
            if (friend != null)
            {
                return new Character() 
                { 
                    Id = friend.PlayerCharacterTarget.Id, 
                    CharacterBase = friend.PlayerCharacterTarget.CharacterBase, 
                    IsMini = true,
                    IsLogin = !friend.PlayerCharacterTarget.LastLogin.HasValue
                };
            }
            return null;
        }
        /// <summary>
        /// Called from the CurrentScenarioId, LastLogin and LoginStatus setters, and after
        /// AddFriendCharacter loads a friend's data.
        /// </summary>
        public void RefreshMessage()
        {
            //依存するので最初に変更
            RefreshLoginStatusMessage();
            RefreshFriendStateMessage();
        }

        private void RefreshLoginStatusMessage()
        {
            // Turns the enum into display text through GetText, so it stays in step with the
            // Status and LastLogin fields.
            LoginStatusMessage = string.Format("{0}", LoginStatus.GetText());
        }

        private void RefreshFriendStateMessage()
        {
            // Runs only in client mode. It looks this character up in the logged-in user's own
            // friend list. The branches take priority in order: a non-player character gets an
            // empty string, then a pending friend state, then time since last login, then a
            // non-None login status, then in-scenario, and otherwise plain online.
            if (UserDataManager.IsClientMode)
            {
                var friend = UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == this.Id).FirstOrDefault(); ;
                if (this.CharacterBase != null && this.CharacterBase.IsPlayerCharacter == false)
                {
                    FriendStateMessage = "";
                }
                else if (friend != null && friend.FriendState != FriendState.None)
                {
                    FriendStateMessage = string.Format("({0})", friend.FriendState.GetText());
                }
                else if (LastLogin.HasValue)
                {
                    // Each later threshold overwrites the text set before it. For example, 3 days
                    // 5 hours first gives the minutes component, then "5 hours", then "3 days",
                    // and stops there because it is not over 7 days. Under one hour, the Minutes
                    // component equals the total minutes.
                    var loggedTime = DateTime.Now - LastLogin.Value;
                    FriendStateMessage = string.Format("({0}分前)", loggedTime.Minutes);
                    if (loggedTime > TimeSpan.FromHours(1))
                    {
                        FriendStateMessage = string.Format("({0}時間前)", loggedTime.Hours); ;
                    }
                    if (loggedTime > TimeSpan.FromDays(1))
                    {
                        FriendStateMessage = string.Format("({0}日前)", loggedTime.Days); ;
                    }
                    if (loggedTime > TimeSpan.FromDays(7))
                    {
                        FriendStateMessage = "(1週間前)";
                    }
                    if (loggedTime > TimeSpan.FromDays(14))
                    {
                        FriendStateMessage = "(2週間以上前)";
                    }
                }
                else if (LoginStatus != QuestNotesCommon.Enums.LoginStatus.None)
                {
                    FriendStateMessage = string.Format("({0})", LoginStatus.GetText());
                }
                else if (string.IsNullOrEmpty(CurrentScenarioId) == false)
                {
                    FriendStateMessage = "(オンライン(クエスト参加中))";
                }
                else
                {
                    FriendStateMessage = "(オンライン)";
                }
            }
        }

        public void ChangeLoginStatus(QuestNotesCommon.Enums.LoginStatus status)
        {
            // Does nothing when the status is unchanged. Otherwise it updates the property, which
            // updates Status and the messages, and then sends the resulting Status number.
            if (this.LoginStatus == status)
            {
                return;
            }
            this.LoginStatus = status;
            var message = new CharacterDataMessage();
            message.Value = Status.ToString();
            message.Type = CharacterDataType.LoginStatus;
            UserDataManager.QuestNotesClient.SendMessage(message);
        }
        public void ChangeRole(RoleType role)
        {
            // Does nothing when the role is the same. Otherwise it stores the role locally first,
            // then sends the enum name to the server and logs the change.
            if (this.RoleType == role)
            {
                return;
            }
            this.RoleType = role;
            var message = new CharacterDataMessage();
            message.Value = role.ToString();
            message.Type = CharacterDataType.Role;
            UserDataManager.QuestNotesClient.SendMessage(message);
            UserDataManager.MainView.LogView.AddMessage("ロールを変更しました。");
        }
        public void KickFromBoard(string characterId, bool hasConfirm = true)
        {
            // Follows the same confirm-then-send pattern as the room and party kicks, with
            // AttendType.Board.
            Task<bool?> task = TaskUtility.AsTask<bool?>(true);
            if (hasConfirm)
            {
                var character = DataContainerManager.CharacterContainer.Get(characterId);
                var message = string.Format("{0}をボードからキックしますか？", character.Name);
                task = DependencyUtility.Current.ShowModalNotifyTaskAsync(message,
                        NotifyWindowButton.OKCancel, NotifyWindowType.Info);
            }
            task.ContinueWithIfOnDispatcher(p =>
            {
                var message = new KickMessage();
                message.TargetCharacterId = characterId;
                message.AttendType = AttendType.Board;
                UserDataManager.QuestNotesClient.SendMessage(message, true);
            });
        }
        public void InviteToTrade(string characterId)
        {
            // Only one trade per target is allowed. An existing entry in TradeManager stops the
            // invite with a log line.
            var tradeData = UserDataManager.TradeManager.Get(characterId);
            if (tradeData != null)
            {
                UserDataManager.MainView.LogView.AddMessage("既にトレード中です。");
                return;
            }
            UserDataManager.MainView.LogView.AddMessage("トレードを要請しました。");
            InviteMessage message = new InviteMessage();
            message.TargetId = characterId;
            message.InviteType = InviteType.Trade;
            UserDataManager.QuestNotesClient.SendMessage(message);
        }
        //フレンド要請を承認
        public void AcceptFriendRequest(string characterId)
        {
            // Sends the acceptance first, then marks any local entry as FriendState.None.
            // RefreshFriendStateMessage treats that state as a settled friend with no pending
            // label.
            var message = new AcceptMessage();
            message.InviteType = InviteType.Friend;
            message.TargetId = characterId;
            UserDataManager.QuestNotesClient.SendMessage(message);
            //フレンドの場合
            var friend = this.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == characterId).FirstOrDefault();
            if (friend != null)
            {
                UserDataManager.MainView.LogView.AddMessage(string.Format("{0}とフレンドになりました。", friend.PlayerCharacterTarget.CharacterBase.Name));
                friend.FriendState = FriendState.None;
            }
        }

        /// <summary>
        /// Removes the local entry before sending. The cancel message is sent even when no local
        /// entry exists.
        /// </summary>
        public void CancelFriendRequest(string characterId)
        {
            var message = new CancelMessage();
            message.InviteType = InviteType.Friend;
            message.TargetId = characterId;

            var friend = this.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == characterId).FirstOrDefault();
            if (friend != null)
            {
                this.CharacterFriend.Remove(friend);
            }
            UserDataManager.QuestNotesClient.SendMessage(message);
        }

        /// <summary>
        /// Returns false when the target is already listed in any state, or when the list has 50
        /// entries. Pending invites count toward the 50, because AddFriendCharacter adds them with
        /// the Inviting state. It returns true once the invite is sent and the entry is added.
        /// </summary>
        public bool InviteToFriend(string characterId)
        {
            //既存かチェック
            var playerCharacter = this.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == characterId).FirstOrDefault();
            if (playerCharacter != null)
            {
                return false;
            }
            if (this.CharacterFriend.Count() >= 50)
            {
                UserDataManager.MainView.LogView.AddMessage("フレンド登録数が限界です。");
                return false;
            }
            UserDataManager.MainView.LogView.AddMessage("フレンド要請しました。");
            InviteMessage message = new InviteMessage();
            message.TargetId = characterId;
            message.InviteType = InviteType.Friend;
            UserDataManager.QuestNotesClient.SendMessage(message);
            AddFriendCharacter(characterId, FriendState.Inviting);
            return true;
        }
        /// <summary>
        /// Adds a placeholder right away, so duplicate checks see it at once. The placeholder has
        /// only Id set and a null CharacterBase until the later fetch replaces
        /// PlayerCharacterTarget with the full data on the dispatcher.
        /// </summary>
        public void AddFriendCharacter(string characterId, FriendState state)
        {
            //フレンド状態で追加
            var playerCharacter = new PlayerCharacter() { Id = characterId };
            var friend = new CharacterFriend()
            {
                FriendState = state,
                PlayerCharacterTarget = playerCharacter
            };
            this.CharacterFriend.Add(friend);

            //遅延でデータを追加。
            UserDataManager.QuestNotesClient.GetCharacterWithFlagTaskAsync(characterId, GetCharacterDataFlag.PlayerCharacter)
                .ContinueWithOnDispatcher(p => 
            {
                p.Result.IsMini = true;
                //これがないと表示されない
                p.Result.CharacterBase.PlayerCharacter.RefreshMessage();
                friend.PlayerCharacterTarget = p.Result.CharacterBase.PlayerCharacter;
                
            });

        }
        public Task<bool> ChangeIsInPrivate(bool isInPrivate)
        {
            // Five checks run in order, and each logs a reason and returns TaskUtility.False: old
            // client, a private-only penalty, being in a quest, other players in the party, and an
            // active scene.
            if (UserDataManager.IsOldClient)
            {
                UserDataManager.MainView.LogView.AddMessage("現在のバージョンでは変更できません。");
                return TaskUtility.False;
            }

            if (UserDataManager.User.PenaltyType == PenaltyType.PrivateOnly)
            {
                UserDataManager.MainView.LogView.AddMessage("現在は変更できません。");
                return TaskUtility.False;
            }
            if (UserDataManager.IsInQuest())
            {
                UserDataManager.MainView.LogView.AddMessage("クエスト中は変更できません。");
                return TaskUtility.False;
            }
            // Counts the entries from GetPartyCharactersOrOwn whose IsPartyMember is false. More
            // than one such entry blocks the change.
            if (UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.IsPartyMember == false).Count() > 1)
            {
                UserDataManager.MainView.LogView.AddMessage("パーティーに他ののプレイヤーが参加している場合は変更できません。");
                return TaskUtility.False;
            }
            if (UserDataManager.IsActiveScene)
            {
                UserDataManager.MainView.LogView.AddMessage("アクティブシーン中は変更できません。");
                return TaskUtility.False;
            }

            var modeText = isInPrivate ? "有効" : "無効";
            var message = string.Format("常時プライベートを{0}にしますか？", modeText);
            return DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Info)
                .ContinueWithIfOnDispatcher(p =>
                {
                    var changeMessage = new CharacterDataMessage();
                    changeMessage.Type = CharacterDataType.IsInPrivate;
                    changeMessage.Value = isInPrivate.ToString();
                    UserDataManager.QuestNotesClient.SendMessage(changeMessage);
                    UserDataManager.MainView.LogView.AddMessage("常時プライベートを" + modeText + "にしました。");
                    
                    // Updates the logged-in user's own character rather than this instance. On a
                    // board not isolated by party, it then requests navigation to the same board
                    // id.
                    UserDataManager.Character.CharacterBase.PlayerCharacter.IsInPrivate = isInPrivate;
                    if (UserDataManager.BoardData.IsIsolatedByParty == false)
                    {
                        //プライベートに参加
                        UserDataManager.BoardNavigator.NavigateRequestOnBoard(UserDataManager.BoardData.Id);
                    }
                });

        }

        /// <summary>
        /// Serializes the cached PhraseDictionary to JSON and sends it. The Phrase string on this
        /// object is not updated here.
        /// </summary>
        public void SavePhrase()
        {
            var message = new CharacterDataMessage();
            message.Type = CharacterDataType.Phrase;
            var value = SerializeUtility.SerializeJson(this.PhraseDictionary);
            message.Value = value;
            UserDataManager.QuestNotesClient.SendMessage(message);
            UserDataManager.MainView.LogView.AddMessage("セリフを保存しました。");
        }

        /// <summary>
        /// Returns silently for an unknown character. It needs a party with fewer than 4 members.
        /// Only one pending invite is kept: a new one replaces InvitingCharacterId and logs that
        /// the earlier request was cancelled.
        /// </summary>
        public void InviteToParty(string characterId)
        {
            var character = DataContainerManager.CharacterContainer.Get(characterId);
            if (character == null)
            {
                return;
            }
            var party = UserDataManager.Character.Party;
            if (party != null)
            {
                if (party.Character.Count < 4)
                {
                    if (string.IsNullOrEmpty(UserDataManager.Character.Party.InvitingCharacterId) == false)
                    {
                        UserDataManager.MainView.LogView.AddMessage("申請中のパーティー申請をキャンセルしました。");
                    }
                    UserDataManager.MainView.LogView.AddMessage(string.Format("{0}にパーティー申請しました。", character.Name));
                    UserDataManager.Character.Party.InvitingCharacterId = characterId;
                    InviteMessage message = new InviteMessage();
                    message.TargetId = characterId;
                    message.InviteType = InviteType.Party;
                    UserDataManager.QuestNotesClient.SendMessage(message);
                }
                else
                {
                    UserDataManager.MainView.LogView.AddMessage("既にパーティー参加人数の上限です。");
                }
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("パーティ申請を行うには、あなたがパーティに所属している必要があります。");
            }
        }
        /// <summary>
        /// Sets the new owner on the logged-in user's room, then calls room.Edit to apply the
        /// change. An unknown character returns silently.
        /// </summary>
        public void GiveRoomOwner(string characterId)
        {
            var character = DataContainerManager.CharacterContainer.Get(characterId);
            if (character == null)
            {
                return;
            }
            var room = UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
            if (room != null)
            {
                room.OwnerId = characterId;
                room.Edit();
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("ルームオーナー権の譲渡を行うには、あなたがルームに参加している必要があります。");
            }
        }
        /// <summary>
        /// Checks capacity against room.MaxCount. As with party invites, only one pending invite is
        /// kept, and a new one replaces InvitingCharacterId.
        /// </summary>
        public void InviteToRoom(string characterId)
        {
            var character = DataContainerManager.CharacterContainer.Get(characterId);
            if (character == null)
            {
                return;
            }
            var room = UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
            if (room != null)
            {
                if (room.Characters.Count < room.MaxCount)
                {
                    if (string.IsNullOrEmpty(room.InvitingCharacterId) == false)
                    {
                        UserDataManager.MainView.LogView.AddMessage("申請中のルーム招待をキャンセルしました。");
                    }
                    UserDataManager.MainView.LogView.AddMessage(string.Format("{0}をルームに招待しました。", character.Name));
                    room.InvitingCharacterId = characterId;
                    InviteMessage message = new InviteMessage();
                    message.TargetId = characterId;
                    message.InviteType = InviteType.Room;
                    UserDataManager.QuestNotesClient.SendMessage(message);
                }
                else
                {
                    UserDataManager.MainView.LogView.AddMessage("既にルーム参加人数の上限です。");
                }
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("ルーム招待を行うには、あなたがルームに参加している必要があります。");
            }
        }
    }
}
