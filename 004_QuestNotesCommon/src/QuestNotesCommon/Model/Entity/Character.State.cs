/*
 * Computes a character's play-time status from its party, revision data, base data and login
 * state. Party membership feeds both the side checks and who controls the character. Scene
 * attendance, away state and who operates the character are derived on each call, not stored.
 * Notification flags and the chat bubble are bindable properties that raise a change only when
 * their value changes. Speak clears the bubble after a fixed delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// キャラクターのプレイ中の状態（パーティー・サイド・操作・シーン参加・通知・発言）
    /// </summary>
    public partial class Character
    {
        #region パーティー

        /// <summary>
        /// パーティーのキャラクター（パーティーに参加していない場合は自分だけ）を取得する
        /// </summary>
        public IEnumerable<Character> GetPartyCharactersOrOwn()
        {
            // Without a party, or with an empty party roster, the character counts as a party of
            // one.
            if (Party != null && Party.Character != null && Party.Character.Any())
            {
                return Party.Character;
            }
            return new List<Character> { this };
        }

        /// <summary>
        /// 指定したキャラクターと同じパーティーかどうか（自分自身も含む）
        /// </summary>
        public bool IsSamePartyWith(string characterId)
        {
            if (string.IsNullOrEmpty(characterId))
            {
                return false;
            }
            // Checks run from cheapest to most costly: own id, the loaded party roster, then a
            // container lookup by PartyId, which catches members missing from the loaded roster.
            if (Id == characterId)
            {
                return true;
            }
            if (GetPartyCharactersOrOwn().Any(p => p.Id == characterId))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(PartyId))
            {
                var other = DataContainerManager.CharacterContainer.Get(characterId);
                return other != null && other.PartyId == PartyId;
            }
            return false;
        }

        #endregion

        #region サイド

        /// <summary>
        /// 実際のサイド（効果によるサイド変更を優先する）
        /// </summary>
        public AISideType GetActualSide()
        {
            var revision = RevisionData;
            // A side override in the revision data wins; without one, a missing base counts as
            // Enemy.
            if (revision != null && revision.Side.HasValue)
            {
                return revision.Side.Value.ToEnum<AISideType>();
            }
            return CharacterBase == null ? AISideType.Enemy : CharacterBase.AISide;
        }

        /// <summary>
        /// 指定したキャラクターと同じサイド（味方）かどうか。同じパーティーは常に味方
        /// </summary>
        public bool IsSameSideWith(Character character)
        {
            if (character == null)
            {
                return false;
            }
            // Party members count as allies even if a revision has moved one of them to another
            // side.
            if (IsSamePartyWith(character.Id))
            {
                return true;
            }
            return GetActualSide() == character.GetActualSide();
        }

        #endregion

        #region 操作

        /// <summary>
        /// 操作状態（ログイン中のプレイヤーが自分で操作しているか）
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public OperationState OperationState
        {
            get
            {
                // Only an original, logged-in character that is not a party member is Online;
                // every other case is Offline.
                if (IsOriginal && !IsPartyMember && IsLogin)
                {
                    return OperationState.Online;
                }
                return OperationState.Offline;
            }
        }

        /// <summary>
        /// このキャラクターを操作しているパーティーのキャラクター（いなければnull）
        /// </summary>
        public Character GetOperateBy()
        {
            // The character itself is excluded, and the first party member whose OperateFor names
            // this id is returned.
            return GetPartyCharactersOrOwn()
                .Where(p => p.Id != Id && p.OperateFor == Id)
                .FirstOrDefault();
        }

        /// <summary>
        /// 行動の決め方
        /// プレイヤーキャラクターと、操作されている・作戦のないパーティーメンバーは手動、
        /// 作戦のあるパーティーメンバーはAI、それ以外のNPCは常にAI
        /// </summary>
        public OperationStateType GetOperationStateType()
        {
            // Outside a party, originals are manual and everyone else must be automatic. Inside a
            // party, being operated by someone forces manual, AI items make it automatic by
            // default, and otherwise it is manual.
            if (!IsPartyMember)
            {
                return IsOriginal ? OperationStateType.DefaultManual : OperationStateType.MustAuto;
            }
            if (GetOperateBy() != null)
            {
                return OperationStateType.DefaultManual;
            }
            if (CharacterBase != null && CharacterBase.AIItems != null && CharacterBase.AIItems.Any())
            {
                return OperationStateType.DefaultAuto;
            }
            return OperationStateType.DefaultManual;
        }

        #endregion

        #region シーン

        /// <summary>
        /// 盤面のシーンに参加しているかどうか（可視で位置があり、他のボードへ移動中でない）
        /// </summary>
        public bool IsAttendScene()
        {
            // All three must hold: visible, placed on the board, and not in the middle of a
            // navigation request.
            if (!IsVisible)
            {
                return false;
            }
            if (Location == Location.NoLocation)
            {
                return false;
            }
            if (CharacterBase != null && CharacterBase.PlayerCharacter != null
                && CharacterBase.PlayerCharacter.IsNavigateRequesting())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ラウンドの行動計画を必要とするかどうか（シーンに参加しているキャラクターで、物体ではない）
        /// </summary>
        public bool IsRequireActionItem()
        {
            // Objects never plan actions even while attending the scene.
            return !IsObject() && IsAttendScene();
        }

        /// <summary>
        /// 応答を待てない（ログインしていない、または退席中）かどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public bool IsAway
        {
            get
            {
                // Logged-out characters are always away; logged-in ones are away only when their
                // player's status is Away or AutoAway.
                if (!IsLogin)
                {
                    return true;
                }
                var player = CharacterBase == null ? null : CharacterBase.PlayerCharacter;
                return player != null
                    && (player.LoginStatus == LoginStatus.Away || player.LoginStatus == LoginStatus.AutoAway);
            }
        }

        /// <summary>
        /// 可視状態を変更する（メッセージ受信時）
        /// </summary>
        public void ChangeVisible(bool isVisible)
        {
            IsVisible = isVisible;
        }

        /// <summary>
        /// 可視状態（シーンへの参加）の表示を更新する
        /// </summary>
        public void RefreshVisibleState()
        {
            RaisePropertyChanged(Capitalize.With(nameof(IsVisible)));
        }

        /// <summary>
        /// 可視状態の変更を全員に通知する
        /// </summary>
        public void SendChangeVisibilityMessage(bool isVisible)
        {
            var message = new StatusMessage();
            message.Status = Statuses.IsVisible;
            // Visibility goes over the wire as 1 for visible and 0 for hidden.
            message.Value = isVisible ? 1 : 0;
            message.TargetCharacterId = Id;
            UserDataManager.QuestNotesClient.SendMessage(message, true);
        }

        #endregion

        #region ラウンド・通知

        private bool IsSetActionField;
        /// <summary>
        /// ラウンドのアクションを決定済みかどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public bool IsSetAction
        {
            get { return IsSetActionField; }
            set
            {
                // A change is raised only on an actual change; RefreshNotify can force one.
                if (IsSetActionField != value)
                {
                    IsSetActionField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsSetAction)));
                }
            }
        }

        private bool IsSetReactionField;
        /// <summary>
        /// ステップのリアクションを決定済みかどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public bool IsSetReaction
        {
            get { return IsSetReactionField; }
            set
            {
                if (IsSetReactionField != value)
                {
                    IsSetReactionField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsSetReaction)));
                }
            }
        }

        private bool IsWritingField;
        /// <summary>
        /// 発言を入力中かどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public bool IsWriting
        {
            get { return IsWritingField; }
            set
            {
                if (IsWritingField != value)
                {
                    IsWritingField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsWriting)));
                }
            }
        }

        private bool IsWaitSyncField;
        /// <summary>
        /// イベントの同期を待っているかどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public bool IsWaitSync
        {
            get { return IsWaitSyncField; }
            set
            {
                if (IsWaitSyncField != value)
                {
                    IsWaitSyncField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsWaitSync)));
                }
            }
        }

        /// <summary>
        /// [DB]ラウンドで決定したアクション（シリアライズしたActionDataのリスト）
        /// </summary>
        [DataMember]
        public string CurrentAction { get; set; }

        /// <summary>
        /// [DB]ステップで決定したリアクション（シリアライズしたReactionDataのリスト）
        /// </summary>
        [DataMember]
        public string CurrentReaction { get; set; }

        /// <summary>
        /// 通知状態（行動の決定・入力中・同期待ち）の表示を更新する
        /// </summary>
        public void RefreshNotify()
        {
            // Raises changes for all four flags whatever their values, so bound views refresh.
            RaisePropertyChanged(Capitalize.With(nameof(IsSetAction)));
            RaisePropertyChanged(Capitalize.With(nameof(IsSetReaction)));
            RaisePropertyChanged(Capitalize.With(nameof(IsWriting)));
            RaisePropertyChanged(Capitalize.With(nameof(IsWaitSync)));
        }

        #endregion

        #region 発言

        /// <summary>
        /// 発言の表示時間
        /// </summary>
        private static readonly TimeSpan ChatContentDuration = TimeSpan.FromSeconds(10.0);

        private MessageLog ChatContentField;
        /// <summary>
        /// 表示中の発言（なければnull）
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public MessageLog ChatContent
        {
            get { return ChatContentField; }
            set
            {
                if (ChatContentField != value)
                {
                    ChatContentField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(ChatContent)));
                }
            }
        }

        /// <summary>
        /// 発言を表示する（一定時間で消える）
        /// </summary>
        public void Speak(MessageLog message)
        {
            ChatContent = message;
            // The timer clears the bubble only if it still shows the same message. If A is spoken
            // at 0s and B at 4s, A's timer at 10s leaves B, and B is cleared at 14s.
            UserDataManager.AsyncContext.Delay(ChatContentDuration).ContinueWithOnDispatcher(p =>
            {
                if (ChatContent == message)
                {
                    ChatContent = null;
                }
            });
        }

        /// <summary>
        /// 設定されたセリフを発言する（セリフがなければ何もしない）
        /// </summary>
        /// <param name="type">セリフの種類</param>
        /// <param name="isShowLog">ログにも表示するかどうか</param>
        public void TalkPhrase(PhraseType type, bool isShowLog = true)
        {
            if (CharacterBase == null || CharacterBase.PlayerCharacter == null)
            {
                return;
            }
            string phrase;
            // A missing or empty phrase for the type means the character says nothing.
            if (!CharacterBase.PlayerCharacter.PhraseDictionary.TryGetValue(type, out phrase) || string.IsNullOrEmpty(phrase))
            {
                return;
            }
            var log = new MessageLog(phrase, ChatMessageType.Board, this);
            if (isShowLog)
            {
                // The log entry is optional, but the character tag is always shown once a phrase
                // exists.
                UserDataManager.MainView.LogView.AddMessageLog(log, false);
            }
            UserDataManager.MainView.ShowCharacterTag(this, log);
        }

        #endregion
    }
}
