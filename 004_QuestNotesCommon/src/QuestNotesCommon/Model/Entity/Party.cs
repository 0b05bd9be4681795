/*
 * Models a party of characters together with its shared variables, its event context and the flows
 * for creating and leaving a party through the server client. The party's Character collection is
 * rebuilt by ReplaceOrder so that the current user's character always comes first, followed by
 * original characters and then by operation state. Create and Leave first check whether the user
 * is in a quest, report problems through notices or the log view, and send messages without
 * waiting for a server reply. Create applies the returned party to the current character when its
 * reply arrives.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.View;
using PhoneGapSharpCore;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using QuestNotesCommon.Dependency;
using System.Threading.Tasks;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Entity
{
    [DataContract(IsReference = true)]
    public class Party : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        public const int MaxPartyCount = 4;

        /// <summary>
        /// Only instances built with new start with empty collections, because
        /// DataContractSerializer does not run constructors on objects it creates.
        /// </summary>
        public Party()
        {
            this.Character = new ObservableCollection<Character>();
            this.PartyVariable = new ObservableCollection<PartyVariable>();
        }

        [DataMember]
        public virtual string Id { get; set; }

        [DataMember]
        public virtual string OwnerId { get; set; }

        private string EventContextIdField;
        [DataMember]
        public virtual string EventContextId
        {
            get
            {
                return EventContextIdField;
            }
            set
            {
                if (EventContextIdField != value)
                {
                    EventContextIdField = value;
                    RaisePropertyChanged(Capitalize.With("EventContextId"));
                }
            }
        }

        private SharedVariableContainer<PartyVariable> _variableContainer;
        /// <summary>
        /// 変数情報を取得する
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public SharedVariableContainer<PartyVariable> VariableContainer
        {
            // The container is built on first access and copies Id and the PartyVariable
            // collection reference at that moment. Reading this before Id is set, or replacing
            // PartyVariable later, leaves the container holding the earlier values.
            get
            {
                if (_variableContainer == null)
                {
                    _variableContainer = new SharedVariableContainer<PartyVariable>();
                    _variableContainer.VariableType = VariableType.Party;
                    _variableContainer.Id = this.Id;
                    _variableContainer.VariableSource = this.PartyVariable;
                }
                return _variableContainer;
            }
        }

        [DataMember]
        [System.Xml.Serialization.XmlIgnore]
        public virtual ObservableCollection<PartyVariable> PartyVariable { get; set; }

        private string InvitingCharacterIdField;
        [DataMember]
        public string InvitingCharacterId
        {
            get
            {
                return InvitingCharacterIdField;
            }
            set
            {
                if (InvitingCharacterIdField != value)
                {
                    InvitingCharacterIdField = value;
                    RaisePropertyChanged(Capitalize.With("InvitingCharacterId"));
                }
            }
        }

        [DataMember]
        public virtual string Name { get; set; }

        private string OperatorIdField;
        [DataMember]
        public virtual string OperatorId
        {
            get
            {
                return OperatorIdField;
            }
            set
            {
                if (OperatorIdField != value)
                {
                    OperatorIdField = value;
                    RaisePropertyChanged(Capitalize.With("OperatorId"));
                }
            }
        }

        [DataMember]
        [System.Xml.Serialization.XmlIgnore]
        public virtual ObservableCollection<Character> Character{ get; set; }

        /// <summary>
        /// Example: for [A (original, state 2), Player, B (not original, state 0), C (original,
        /// state 1)], Player is removed, the rest sort to [C, A, B] because true sorts ahead of
        /// false in a descending sort, and Player is put in front, giving [Player, C, A, B].
        /// </summary>
        public void ReplaceOrder()
        {
            var list = this.Character.ToList();
            // Looks up the current user's character among the members by its Id, so it is removed
            // from its old position before sorting.
            var player=list.Find(UserDataManager.Character.Id);
            if (player != null)
            {
                list.Remove(player);
            }
            list = list.OrderByDescending(p => p.IsOriginal).ThenBy(p => p.GetOperationStateType()).ToList();
            // The current user's character is inserted at index 0 whether or not it was found
            // above, so after this call it always heads the list.
            list.Insert(0, UserDataManager.Character);
            // A new collection replaces the old one instead of the existing collection being
            // reordered in place.
            this.Character = list.ToObservableCollection();
        }

        /// <summary>
        /// The return value only tells whether the create request was sent: it is false in a quest
        /// or with a null or empty name, and true otherwise, even before the server has answered.
        /// </summary>
        public static bool Create( string partyName)
        {
            if (UserDataManager.IsInQuest())
            {
                var msg = "クエスト中にパーティーを作成することはできません。";
                DependencyUtility.Current.ShowNotifyTaskAsync(msg, NotifyWindowButton.OK, NotifyWindowType.Caution, null);
                return false;
            }
            {
                if (string.IsNullOrEmpty(partyName))
                {
                    UserDataManager.MainView.LogView.AddMessage("パーティー名を入力してください。", null);
                    return false;
                }
            }
            {
                var message = new PartyMessage();
                message.PartyMessageType = PartyMessageType.Create;
                message.Name = partyName;
                // The callback runs when the reply arrives, after Create has already returned; a
                // null reply changes nothing, while a party is reordered and then assigned to the
                // current character.
                UserDataManager.QuestNotesClient.SendReplyMessage<Party>(message, party =>
                {
                    if (party != null)
                    {
                        party.ReplaceOrder();
                        UserDataManager.Character.Party = party;
                        UserDataManager.MainView.LogView.AddMessage("パーティーを作成しました。", null);
                    }
                }, false);
            }
            return true;
        }

        /// <summary>
        /// Outside a quest, leaving takes effect at once and an already completed true task is
        /// returned. Inside a quest, the result depends on the user's answer to a confirmation
        /// dialog.
        /// </summary>
        public Task<bool> Leave()
        {
            if (!UserDataManager.IsInQuest())
            {
                SendLeaveMessage();
                UserDataManager.Character.Party = null;
                UserDataManager.MainView.LogView.AddMessage("パーティーから離脱しました。", null);
                return true.AsTask();
            }
            else
            {
                var msg = "クエスト中にパーティーを離脱すると、キャンセルされますがよろしいですか？";
                var task= DependencyUtility.Current.ShowModalNotifyTaskAsync(msg, NotifyWindowButton.OKCancel, NotifyWindowType.Caution, null);
                // On OK, the leave message is sent and a return to the quest point is started
                // without being awaited; Party is not set to null and nothing is logged on this
                // path. Cancel yields false and sends nothing.
                return task.ContinueWithOnDispatcher(p =>
                {
                    if (p.Result == true)
                    {
                        SendLeaveMessage();
                        UserDataManager.BoardNavigator.ReturnQuestPointAsync();
                        return true;
                    }
                    return false;
                });
            }
        }

        private static void SendLeaveMessage()
        {
            // The message carries only the attendance type; it does not name the party being left.
            var message = new LeaveMessage();
            message.AttendType = AttendType.Party;
            UserDataManager.QuestNotesClient.SendMessage(message, true);
        }

        public static string GetDefaultName(Character character)
        {
            // Appends a fixed suffix to the character's base name, so callers must pass a
            // character whose CharacterBase is set.
            return string.Format("{0}一行", character.CharacterBase.Name);
        }

        public bool IsDefault()
        {
            // A party with no Id counts as the default party; ReplaceOrder and the other members
            // do not check this.
            return string.IsNullOrEmpty(Id);
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public bool IsInvokedEvent
        {
            get
            {
                // True as soon as EventContextId holds any non-empty value; null and an empty
                // string both count as no event.
                return !string.IsNullOrEmpty(EventContextId);
            }
        }
    }
}
