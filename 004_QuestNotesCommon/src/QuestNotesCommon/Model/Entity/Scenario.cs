/*
 * Scenario is a data-contract entity that keeps its enum and object values as strings, with typed
 * properties that read and write those strings. ScenarioType, RequireTimeType and TargetLevelType
 * parse from Type, RequireTime and Target. LicenseData, RequirementTrigger and RequirementEvent
 * wrap License and Requirement through SerializedProperty instances, and the last two share
 * Requirement. The instance methods act through UserDataManager: buying, starting alone or with a
 * party, checking requirements with the event manager, keeping clear times, and creating the
 * scenario on the server before uploading its first board. TargetLevelTypeExtend turns a target
 * level into a level cap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Service.ScenarioLoader;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// IsReference makes the DataContractSerializer keep object identity, so an instance reached
    /// twice in one graph is written once and referenced after that.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Scenario : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        public const int PublishLimitUptateHour = 5;
        // Scalars.

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Image { get; set; }

        [DataMember]
        public string MasterId { get; set; }

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public int TotalRate { get; set; }

        [DataMember]
        public int RateCount { get; set; }

        [DataMember]
        public int PlayCount { get; set; }

        [DataMember]
        public int ClearCount { get; set; }

        [DataMember]
        public bool IsReleased { get; set; }

        [DataMember]
        public bool HasPublic { get; set; }

        /// <summary>
        /// String form of TargetLevelType, read and written through that property.
        /// </summary>
        [DataMember]
        public string Target { get; set; }

        [DataMember]
        public DateTime? LastUpdate { get; set; }

        /// <summary>
        /// One serialized text that is the source for both RequirementTrigger and RequirementEvent.
        /// </summary>
        [DataMember]
        public string Requirement { get; set; }

        /// <summary>
        /// String form of ScenarioType, read and written through that property.
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string BaseScenarioId { get; set; }

        [DataMember]
        public bool NoReplay { get; set; }

        /// <summary>
        /// String form of RequireTimeType.
        /// </summary>
        [DataMember]
        public string RequireTime { get; set; }

        [DataMember]
        public int MonthlyPlayCount { get; set; }

        [DataMember]
        public int WeeklyPlayCount { get; set; }

        [DataMember]
        public int DailyPlayCount { get; set; }

        /// <summary>
        /// Serialized text that backs LicenseData.
        /// </summary>
        [DataMember]
        public string License { get; set; }

        /// <summary>
        /// Comma-separated whole minutes with the newest first, kept by UpdateClearTimes; int.Parse
        /// throws if any entry is not a number.
        /// </summary>
        [DataMember]
        public string ClearTimes { get; set; }

        [DataMember]
        public int RecommendedCharacterCount { get; set; }

        [DataMember]
        public DateTime? PublishDate { get; set; }

        // Navigations

        [XmlIgnore]
        [IgnoreDataMember]
        public virtual List<CharacterScenario> CharacterScenario { get; set; }

        /// <summary>
        /// Serialized by the data contract but not by XML; VariableContainer also uses this
        /// collection as its variable source.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public virtual ObservableCollection<GlobalVariable> GlobalVariable { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public virtual List<Review> Review { get; set; }

        /// <summary>
        /// Serialized with the scenario; GetCategoryTag reads each tag's Tag.Text from it.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public virtual List<ScenarioTag> ScenarioTag { get; set; }

        /// <summary>
        /// After construction the collections are non-null. The DataContractSerializer does not run
        /// constructors, so the lazy getters below rebuild the serialized wrappers when their
        /// fields are null.
        /// </summary>
        public Scenario()
        {
            CharacterScenario = new List<CharacterScenario>();
            Review = new List<Review>();
            ScenarioTag = new List<ScenarioTag>();
            GlobalVariable = new ObservableCollection<GlobalVariable>();
            _serializedRequirementTrigger = new SerializedProperty<TriggerBase>(this, () => Requirement);
            _serializedRequirementEvent = new SerializedProperty<EventData>(this, () => Requirement);
        }

        public override string ToString()
        {
            // Gives "[label]Name", where the label is the text LabelAttribute returns for the
            // current ScenarioType.
            return string.Format("[{0}]{1}", LabelAttribute.GetText(ScenarioType), Name);
        }

        /// <summary>
        /// Derived only from ScenarioType; the setter ignores any value given to it.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsMultiplaySupport
        {
            get
            {
                return ScenarioType == ScenarioType.Multi;
            }
            set
            {
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public ScenarioType ScenarioType
        {
            get
            {
                return EnumUtility.ToEnum<ScenarioType>(Type);
            }
            set
            {
                Type = value.ToString();
            }
        }

        [Bindable]
        [XmlIgnore]
        [IgnoreDataMember]
        public RequireTimeType RequireTimeType
        {
            get
            {
                return EnumUtility.ToEnum<RequireTimeType>(RequireTime);
            }
            set
            {
                RequireTime = value.ToString();
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        [Bindable]
        public TargetLevelType TargetLevelType
        {
            get
            {
                return EnumUtility.ToEnum<TargetLevelType>(Target);
            }
            set
            {
                Target = value.ToString();
            }
        }

        /// <summary>
        /// A count of 4 with Level10 gives "4人/レベル " plus the Level10 label. A count of 0 with
        /// Novice gives only the Novice label, because Novice skips the level prefix. A count of 0
        /// with Unspecified gives "-".
        /// </summary>
        [Bindable]
        [XmlIgnore]
        [IgnoreDataMember]
        public string RecommendedPartyText
        {
            get
            {
                string text = "";
                if (RecommendedCharacterCount != 0)
                {
                    text = RecommendedCharacterCount.ToString() + "人";
                }

                if (TargetLevelType != TargetLevelType.Unspecified)
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += "/";
                    }

                    if (TargetLevelType != TargetLevelType.Novice)
                    {
                        text += "レベル ";
                    }

                    text += LabelAttribute.GetText(TargetLevelType);
                }

                if (string.IsNullOrEmpty(text))
                {
                    return "-";
                }
                return text;
            }
            set
            {
            }
        }

        /// <summary>
        /// Created on first access and bound to License, so LicenseData reads and writes go through
        /// that string.
        /// </summary>
        private SerializedProperty<LicenseData> _serializedLicenseData;

        private SerializedProperty<LicenseData> SerializedLicenseData
        {
            get
            {
                if (_serializedLicenseData == null)
                {
                    _serializedLicenseData = new SerializedProperty<LicenseData>(this, () => License);
                }
                return _serializedLicenseData;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public LicenseData LicenseData
        {
            get
            {
                return SerializedLicenseData.Get();
            }
            set
            {
                SerializedLicenseData.Set(value);
            }
        }

        /// <summary>
        /// Bound to Requirement, which the event wrapper below also uses as its source.
        /// </summary>
        private SerializedProperty<TriggerBase> _serializedRequirementTrigger;

        private SerializedProperty<TriggerBase> SerializedRquirementTrigger
        {
            get
            {
                if (_serializedRequirementTrigger == null)
                {
                    _serializedRequirementTrigger = new SerializedProperty<TriggerBase>(
                        this, () => Requirement);
                }
                return _serializedRequirementTrigger;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public TriggerBase RequirementTrigger
        {
            get
            {
                return SerializedRquirementTrigger.Get();
            }
            set
            {
                SerializedRquirementTrigger.Set(value);
            }
        }

        private SerializedProperty<EventData> _serializedRequirementEvent;

        private SerializedProperty<EventData> SerializedRquirementEvent
        {
            get
            {
                if (_serializedRequirementEvent == null)
                {
                    _serializedRequirementEvent = new SerializedProperty<EventData>(
                        this, () => Requirement);
                }
                return _serializedRequirementEvent;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public EventData RequirementEvent
        {
            get
            {
                return SerializedRquirementEvent.Get();
            }
            set
            {
                SerializedRquirementEvent.Set(value);
            }
        }

        /// <summary>
        /// Built on first access. Id and the GlobalVariable collection instance are taken only at
        /// that moment, so later changes to Id, or a new GlobalVariable collection, do not reach an
        /// existing container.
        /// </summary>
        private SharedVariableContainer<GlobalVariable> _variableContainer;

        [XmlIgnore]
        [IgnoreDataMember]
        public SharedVariableContainer<GlobalVariable> VariableContainer
        {
            get
            {
                if (_variableContainer == null)
                {
                    _variableContainer = new SharedVariableContainer<GlobalVariable>();
                    _variableContainer.Id = Id;
                    _variableContainer.VariableType = QuestNotesCommon.Message.VariableType.Global;
                    _variableContainer.VariableSource = GlobalVariable;
                }
                return _variableContainer;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsVisibleImageTag
        {
            get;
            set;
        }

        /// <summary>
        /// Opens an OK/Cancel prompt and continues on the dispatcher. A null result counts as
        /// cancel. With at least 20 in Money, the 20 is taken locally first, then a buy
        /// FavoriteMessage is sent and AddFavoriteCompleted handles the reply. With less, only a
        /// log line is added.
        /// </summary>
        public void BuyBoard()
        {
            string message = string.Format("ボード({0})の情報を20ルドで購入しますか？", Name);
            DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, 
                NotifyWindowType.Info).ContinueWithOnDispatcher(result =>
                    {
                        if (result.Result ?? false)
                        {
                            if (UserDataManager.Character.CharacterBase.PlayerCharacter.Money >= 20)
                            {
                                UserDataManager.Character.CharacterBase.PlayerCharacter.Money -= 20;

                                var message2 = new FavoriteMessage();
                                message2.IsBuy = true;
                                message2.Value = Id;
                                message2.Name = Name;

                                UserDataManager.QuestNotesClient.SendReplyMessage<Model.Entity.Favorite>(message2, ServiceClientExtend.AddFavoriteCompleted);
                            }
                            else
                            {
                                UserDataManager.MainView.LogView.AddMessage("取引をキャンセルしました。お金が足りません。");
                            }
                        }
                    });
        }

        /// <summary>
        /// With other players in the party, the board is disabled, a waiting window is shown and
        /// the Id is stored as NavigateRequest. An invited player then sends an accept and anyone
        /// else sends a scenario invite. Solo play navigates directly; a non-master player first
        /// saves the current party or own character ids as PreviousPartyCharacterIds.
        /// </summary>
        public void Start(bool isInvited)
        {
            if (UserDataManager.Scene.HasOtherPlayerCharacterOnParty())
            {
                UserDataManager.MainView.IsEnabledBoard = false;
                UserDataManager.MainView.ShowWaitingWindow(true);
                UserDataManager.Character.CharacterBase.PlayerCharacter.NavigateRequest = Id;

                if (isInvited)
                {
                    var acceptMessage = new AcceptMessage();
                    acceptMessage.TargetId = Id;
                    acceptMessage.InviteType = QuestNotesCommon.Message.InviteType.Scenario;
                    UserDataManager.QuestNotesClient.SendMessage(acceptMessage);
                }
                else
                {
                    var message = new InviteMessage();
                    message.Value = Id;
                    message.InviteType = QuestNotesCommon.Message.InviteType.Scenario;
                    UserDataManager.QuestNotesClient.SendMessage(message);
                }
            }
            else
            {
                if (!UserDataManager.Character.CharacterBase.IsMaster())
                {
                    var list = UserDataManager.Character.GetPartyCharactersOrOwn().ToList();
                    UserDataManager.ConfigData.PreviousPartyCharacterIds =
                        list.Select(p => p.CharacterBase.PlayerCharacter.Id).ToObservableCollection();
                }
                UserDataManager.BoardNavigator.NavigateRequest(Id, true);
            }
        }

        /// <summary>
        /// Runs RequirementEvent in the background for this scenario, with its result written to
        /// the "requirementcheck" variable. The task is true only when ReturnValue is exactly "1";
        /// any other value, null included, gives false.
        /// </summary>
        public Task<bool> CheckScenarioRequirement()
        {
            var invoker = new EventInvoker();
            invoker.EventData = RequirementEvent;
            invoker.ScenarioId = Id;
            const string variableId = "requirementcheck";
            invoker.ReturnValueVariableId = variableId;
            invoker.IsBackground = true;

            return UserDataManager.EventManager.Invoke(invoker).ContinueWithHandled(
                p =>
                {
                    if (invoker.ReturnValue == "1")
                    {
                        return true;
                    }
                    return false;
                });
        }

        /// <summary>
        /// クリアタイムの更新。初回クリア時は現在のプレイ時間（総プレイ時間ではない）を先頭に追加し（最大10件）、
        /// クリアタイムのリストを最新にして返却する。
        /// </summary>
        public List<int> UpdateClearTimes(DateTime start, DateTime end, bool isFirstTime)
        {
            var timeSpan = end - start;
            // The cast cuts off partial minutes, so a span of 95.9 minutes stores 95.
            var mins = (int)timeSpan.TotalMinutes;

            if (isFirstTime)
            {
                var max = 10;
                var list = new List<int>();
                list.Add(mins);

                if (!string.IsNullOrEmpty(ClearTimes))
                {
                    var array = ClearTimes.Split(',');
                    list.AddRange(array.Select(p => int.Parse(p)));
                }

                // With ten stored times, the new one makes eleven, and dropping index 10 removes
                // the oldest to leave ten.
                if (list.Count > max)
                {
                    list.RemoveAt(max);
                }

                ClearTimes = string.Join(",", list);
                return list;
            }
            else
            {
                // When it is not the first clear, nothing is saved. The stored list is returned,
                // or, if there is none, a one-item list with this run's minutes.
                if (!string.IsNullOrEmpty(ClearTimes))
                {
                    var array = ClearTimes.Split(',');
                    return array.Select(p => int.Parse(p)).ToList();
                }

                return new List<int> { mins };
            }
        }

        /// <summary>
        /// The task completes only inside the reply callback: with null when the server returns no
        /// scenario, otherwise with the returned scenario rather than this one. Before completing,
        /// an initial ScenarioData is built under the server-assigned Id, with one board made from
        /// this scenario as its entry board. It is serialized, uploaded as UTF-8 and loaded into a
        /// SerializedScenarioLoader.
        /// </summary>
        public Task<Scenario> Create()
        {
            var task = new TaskCompletionSource<Scenario>();

            SendCreateMessage(scenario =>
                {
                    if (scenario == null)
                    {
                        task.SetResult(null);
                    }
                    else
                    {
                        var scenarioData = new ScenarioData() { Id = scenario.Id };
                        var board = scenarioData.CreateBoardData(this);
                        scenarioData.BoardDataList.Add(board);
                        scenarioData.EntryBoardId = board.Id;
                        var scenarioStr = SerializeUtility.Serialize(scenarioData);
                        var scenarioStream = new MemoryStream(Encoding.UTF8.GetBytes(scenarioStr));

                        var client = new FileServiceClient();
                        client.Upload(scenario.Id, scenarioStream, UploadType.Scenario, scenario.Id);

                        var loader =
                            DependencyUtility.Current.CreateScenarioLoader<SerializedScenarioLoader>();
                        loader.Load(scenarioStr);

                        task.SetResult(scenario);
                    }
                });

            return task.Task;
        }

        /// <summary>
        /// Goes through CategoryTag values in enum order and returns the first whose label equals
        /// the Tag.Text of any ScenarioTag. With no match, FirstOrDefault gives
        /// default(CategoryTag), and a ScenarioTag with a null Tag throws.
        /// </summary>
        public CategoryTag GetCategoryTag()
        {
            var tags = EnumUtility.GetValues<CategoryTag>();
            return
                tags.Where(p => ScenarioTag.Where(tag => tag.Tag.Text == LabelAttribute.GetText(p)).FirstOrDefault() != null).FirstOrDefault();
        }

        /// <summary>
        /// Sends this entity with the Create type; the action gets the Scenario from the reply, and
        /// Create relies on it being null on failure.
        /// </summary>
        public void SendCreateMessage(Action<Scenario> action)
        {
            var message = new ScenarioMessage();
            message.Scenario = this;
            message.Type = ScenarioMessageType.Create;

            UserDataManager.QuestNotesClient.SendReplyMessage(message, action);
        }

        public void SendDeleteMessage()
        {
        }
    }

    /// <summary>
    /// Novice and Level5 map to 5, Level10 to 10 and Level20 to 20. Every other value, Unspecified
    /// included, falls through to 30.
    /// </summary>
    public static class TargetLevelTypeExtend
    {
        public static int GetMaxLevel(this TargetLevelType type)
        {
            if (type == TargetLevelType.Novice || type == TargetLevelType.Level5)
            {
                return 5;
            }
            else if (type == TargetLevelType.Level10)
            {
                return 10;
            }
            else if (type == TargetLevelType.Level20)
            {
                return 20;
            }
            else
            {
                return 30;
            }
        }
    }
}
