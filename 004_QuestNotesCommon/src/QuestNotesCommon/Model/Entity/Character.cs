/*
 * Represents a character placed on a board: a base character (CharacterBase) plus in-play state
 * such as location, conditions, party, level sync data and quest temp data. It is serialized as a
 * data contract that preserves object references. Name, images, boss and rare flags, and the level
 * are read through to CharacterBase and yield null, empty or zero when no base is set. Setters
 * compare before storing and raise notices for the derived properties that depend on them.
 * Initialize runs from both the constructor and the OnDeserializing callback to supply defaults.
 * Source keeps a serialized CharacterSource, and the CharacterSource property caches the
 * deserialized object until Source changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// [DB]盤面上のキャラクター
    /// 基礎データ(CharacterBase)にプレイ中の状態(ダメージ、状態異常、位置、一時データ)を持つ
    /// </summary>
    [DataContract(IsReference = true)]
    public partial class Character : StructuralObjectBase, IEntity, ISerializedCloneable, IDetailData, ILocalable
    {
        public Character()
        {
            Initialize();
        }

        /// <summary>
        /// Runs before members are read, so values present in the stream overwrite these defaults,
        /// while absent members keep them.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// 既定値を設定する（デシリアライズ時はコンストラクタが呼ばれないため）
        /// </summary>
        private void Initialize()
        {
            // A new character starts visible and off the board, at Location.NoLocation.
            IsVisibleField = true;
            LocationXField = Location.NoLocation.X;
            LocationYField = Location.NoLocation.Y;
            // Condition, TempData and the pending status change start out non-null, so the Status
            // code can iterate Condition and read TempData without first creating them.
            ConditionField = new ObservableCollection<Entity.Condition>();
            TempDataField = new TempData();
            TemporaryStatusChangeDataField = new TemporaryStatusChangeData();
        }

        public override string ToString()
        {
            if (CharacterBase == null)
            {
                // Gives a placeholder instead of failing when no base character is set.
                return "[NoName]";
            }
            return CharacterBase.ToString();
        }

        #region データ

        /// <summary>
        /// [DB]ID text
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        private CharacterBase CharacterBaseField;
        /// <summary>
        /// [DB]基礎キャラクター
        /// </summary>
        [DataMember]
        public CharacterBase CharacterBase
        {
            get { return CharacterBaseField; }
            set
            {
                // Name and ActualFaceImage read through to the base, so they are notified too.
                // Equip and SkillList compare their cached source on their next read and rebuild
                // then.
                if (CharacterBaseField != value)
                {
                    CharacterBaseField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(CharacterBase)));
                    RaisePropertyChanged(Capitalize.With(nameof(Name)));
                    RaisePropertyChanged(Capitalize.With(nameof(ActualFaceImage)));
                }
            }
        }

        /// <summary>
        /// [DB]盤面上のオブジェクト
        /// </summary>
        [DataMember]
        public BoardObject BoardObject { get; set; }

        private Entity.Board BoardField;
        /// <summary>
        /// [DB]参加中のボード
        /// </summary>
        [DataMember]
        public Entity.Board Board
        {
            get { return BoardField; }
            set
            {
                if (BoardField != value)
                {
                    BoardField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(Board)));
                }
            }
        }

        private Party PartyField;
        /// <summary>
        /// [DB]参加中のパーティー
        /// </summary>
        [DataMember]
        public Party Party
        {
            get { return PartyField; }
            set
            {
                if (PartyField != value)
                {
                    PartyField = value;
                    // Keeps PartyId in step with the object; assigning null clears the id. Setting
                    // PartyId directly leaves Party unchanged.
                    PartyId = value == null ? null : value.Id;
                    RaisePropertyChanged(Capitalize.With(nameof(Party)));
                }
            }
        }

        /// <summary>
        /// [DB]パーティーID
        /// </summary>
        [DataMember]
        public string PartyId { get; set; }

        private ObservableCollection<Entity.Condition> ConditionField;
        /// <summary>
        /// [DB]状態異常
        /// </summary>
        [DataMember]
        public ObservableCollection<Entity.Condition> Condition
        {
            get { return ConditionField; }
            set
            {
                if (ConditionField != value)
                {
                    // A null assignment is replaced with an empty collection, so this setter never
                    // leaves Condition null. Assigning null when the field is already non-null
                    // still creates a new empty collection.
                    ConditionField = value ?? new ObservableCollection<Entity.Condition>();
                    RaisePropertyChanged(Capitalize.With(nameof(Condition)));
                }
            }
        }

        private TempData TempDataField;
        /// <summary>
        /// [DB]クエスト中の一時データ（一時装備・一時スキル）
        /// </summary>
        [DataMember]
        public TempData TempData
        {
            get { return TempDataField; }
            set
            {
                if (TempDataField != value)
                {
                    // Stored as given, including null; SkillList replaces a null TempData when it
                    // is read.
                    TempDataField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(TempData)));
                }
            }
        }

        private bool IsVisibleField;
        /// <summary>
        /// [DB]盤面上で可視かどうか
        /// </summary>
        [DataMember]
        public bool IsVisible
        {
            get { return IsVisibleField; }
            set
            {
                if (IsVisibleField != value)
                {
                    IsVisibleField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsVisible)));
                }
            }
        }

        private bool IsLoginField;
        /// <summary>
        /// [DB]プレイヤーがログイン中かどうか
        /// </summary>
        [DataMember]
        public bool IsLogin
        {
            get { return IsLoginField; }
            set
            {
                if (IsLoginField != value)
                {
                    // OperationState depends on this flag, so it is notified as well.
                    IsLoginField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsLogin)));
                    RaisePropertyChanged(Capitalize.With(nameof(OperationState)));
                }
            }
        }

        private bool IsPartyMemberField;
        /// <summary>
        /// [DB]NPCとしてパーティーに同行しているかどうか
        /// </summary>
        [DataMember]
        public bool IsPartyMember
        {
            get { return IsPartyMemberField; }
            set
            {
                if (IsPartyMemberField != value)
                {
                    // Also affects OperationState, so both notices are raised.
                    IsPartyMemberField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsPartyMember)));
                    RaisePropertyChanged(Capitalize.With(nameof(OperationState)));
                }
            }
        }

        /// <summary>
        /// [DB]クエスト中に一時的に加わったキャラクターかどうか
        /// </summary>
        [DataMember]
        public bool IsTemp { get; set; }

        /// <summary>
        /// [DB]最小限のデータ（フレンド等の表示用）しか持たないかどうか
        /// </summary>
        [DataMember]
        public bool IsMini { get; set; }

        /// <summary>
        /// [DB]ボード内のオブジェクトID（シナリオで付けられたID）
        /// </summary>
        [DataMember]
        public string PrivateId { get; set; }

        /// <summary>
        /// [DB]元にしたキャラクター(CharacterBase)のID
        /// </summary>
        [DataMember]
        public string BaseCharacterId { get; set; }

        /// <summary>
        /// [DB]ローカル元のID（シナリオデータのキャラクター）
        /// </summary>
        [DataMember]
        public string LocalSourceId { get; set; }

        /// <summary>
        /// ローカルデータかどうか
        /// LocalSourceIdにデータが入っている場合はローカルデータである
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public bool IsLocal
        {
            // Any non-empty LocalSourceId makes the character local; null and empty string both
            // mean it is not.
            get { return !string.IsNullOrEmpty(LocalSourceId); }
        }

        /// <summary>
        /// プレイヤーキャラクター本人かどうか（シナリオで配置されたキャラクター・ローカルキャラクターではない）
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public bool IsOriginal
        {
            get
            {
                // Original means no base character id, no scenario-assigned id and not local;
                // empty strings count the same as null.
                return string.IsNullOrEmpty(BaseCharacterId)
                    && string.IsNullOrEmpty(PrivateId)
                    && !IsLocal;
            }
        }

        /// <summary>
        /// [DB]このキャラクターが操作しているキャラクターのID
        /// </summary>
        [DataMember]
        public string OperateFor { get; set; }

        /// <summary>
        /// Zero means no level sync; GetActualLevel then falls back to the base character's level.
        /// </summary>
        private int ActualLevelField;
        /// <summary>
        /// [DB]レベルシンク中のレベル（0でレベルシンクなし）
        /// </summary>
        [DataMember]
        public int ActualLevel
        {
            get { return ActualLevelField; }
            set
            {
                if (ActualLevelField != value)
                {
                    ActualLevelField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(ActualLevel)));
                }
            }
        }

        private string SourceField;
        /// <summary>
        /// Cache of the deserialized Source; clearing it whenever Source changes forces the getter
        /// to deserialize the new text on the next read.
        /// </summary>
        private CharacterSource _characterSource;
        /// <summary>
        /// [DB]レベルシンク・NPC化の元データ（シリアライズしたCharacterSource）
        /// </summary>
        [DataMember]
        public string Source
        {
            get { return SourceField; }
            set
            {
                if (SourceField != value)
                {
                    SourceField = value;
                    _characterSource = null;
                    RaisePropertyChanged(Capitalize.With(nameof(Source)));
                }
            }
        }

        /// <summary>
        /// レベルシンク・NPC化の元データ
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public CharacterSource CharacterSource
        {
            get
            {
                // Deserializes at most once per Source value; an empty or null Source yields null.
                if (_characterSource == null && !string.IsNullOrEmpty(Source))
                {
                    _characterSource = Source.Deserialize<CharacterSource>();
                }
                return _characterSource;
            }
            set
            {
                // Source is assigned first, which clears the cache, and the given instance is then
                // stored so the next read returns it without deserializing.
                Source = value == null ? null : value.Serialize();
                _characterSource = value;
            }
        }

        /// <summary>
        /// [DB]レベルシンク前の基礎ステータスとスキル（解除時に戻す）
        /// </summary>
        [DataMember]
        public CharacterBase Default { get; set; }

        /// <summary>
        /// LocationX and LocationY are the stored form; Location is composed from them, so each
        /// coordinate change notifies Location as well.
        /// </summary>
        private int LocationXField;
        /// <summary>
        /// [DB]位置X
        /// </summary>
        [DataMember]
        public int LocationX
        {
            get { return LocationXField; }
            set
            {
                if (LocationXField != value)
                {
                    LocationXField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(LocationX)));
                    RaisePropertyChanged(Capitalize.With(nameof(Location)));
                }
            }
        }

        private int LocationYField;
        /// <summary>
        /// [DB]位置Y
        /// </summary>
        [DataMember]
        public int LocationY
        {
            get { return LocationYField; }
            set
            {
                if (LocationYField != value)
                {
                    LocationYField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(LocationY)));
                    RaisePropertyChanged(Capitalize.With(nameof(Location)));
                }
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public Location Location
        {
            // Builds a new value on every read from the two stored fields.
            get { return new Location(LocationX, LocationY); }
            set
            {
                // Assigns X then Y, so up to two pairs of notices fire, one for each coordinate
                // that actually changes.
                LocationX = value.X;
                LocationY = value.Y;
            }
        }

        #endregion

        #region 基礎データから得る値

        /// <summary>
        /// 名前
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public string Name
        {
            get { return CharacterBase == null ? null : CharacterBase.Name; }
            set { }
        }

        /// <summary>
        /// ボスキャラクターかどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public bool IsBoss
        {
            // A boss is identified only by a non-empty BossCharacterId on the base.
            get { return CharacterBase != null && !string.IsNullOrEmpty(CharacterBase.BossCharacterId); }
        }

        /// <summary>
        /// レアキャラクターかどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public bool IsRare
        {
            get { return CharacterBase != null && !string.IsNullOrEmpty(CharacterBase.RareCharacterId); }
        }

        /// <summary>
        /// 破壊される物体（キャラクターではないオブジェクト）かどうか
        /// </summary>
        public bool IsObject()
        {
            // Only objects placed on the board can be of object type; a character without a
            // BoardObject is never one.
            return BoardObject != null && BoardObject.ObjectType == ObjectType.Object;
        }

        /// <summary>
        /// 実際のレベル（レベルシンク中はシンク先のレベル）
        /// </summary>
        public int GetActualLevel()
        {
            // Any non-zero ActualLevel overrides the base level, for example ActualLevel 5 on a
            // level 20 base returns 5.
            if (ActualLevel != 0)
            {
                return ActualLevel;
            }
            return CharacterBase == null ? 0 : CharacterBase.Level;
        }

        #endregion

        #region 顔画像

        /// <summary>
        /// Not serialized, so a temporary face image does not survive serialization.
        /// </summary>
        private string TempFaceImageField;
        /// <summary>
        /// 発言時などに一時的に表示する顔画像のURL
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public string TempFaceImage
        {
            get { return TempFaceImageField; }
            set
            {
                if (TempFaceImageField != value)
                {
                    TempFaceImageField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(TempFaceImage)));
                    RaisePropertyChanged(Capitalize.With(nameof(ActualFaceImage)));
                }
            }
        }

        /// <summary>
        /// 表示する顔画像のURL（一時顔画像があればそれを優先）
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public string ActualFaceImage
        {
            get
            {
                // A non-empty temporary image takes priority; an empty string counts as none and
                // falls back to the base image.
                if (!string.IsNullOrEmpty(TempFaceImage))
                {
                    return TempFaceImage;
                }
                return CharacterBase == null ? null : CharacterBase.FaceImage;
            }
            set { }
        }

        /// <summary>
        /// サムネイルのURI
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public Uri ThumbnailImageUri
        {
            // Recomputed from ActualFaceImage on every read, so it follows temporary image
            // changes.
            get { return ActualFaceImage.CreateOrDefault(); }
        }

        /// <summary>
        /// 顔画像を更新する
        /// </summary>
        /// <param name="url">顔画像のURL</param>
        public void UpdateFaceImage(string url)
        {
            if (CharacterBase == null)
            {
                return;
            }
            // Writes to the base character itself, so any Character that references the same base
            // sees the new image, though only this one raises the notice.
            CharacterBase.FaceImage = url;
            RaisePropertyChanged(Capitalize.With(nameof(ActualFaceImage)));
        }

        /// <summary>
        /// お気に入りの顔アイコンを一時顔画像にして、他のプレイヤーへ通知する
        /// </summary>
        /// <param name="faceImageId">顔アイコンのID（空で元の顔画像）</param>
        public void UpdateTempFaceImage(string faceImageId)
        {
            // An empty id clears the temporary image, which makes ActualFaceImage fall back to the
            // base image.
            if (string.IsNullOrEmpty(faceImageId))
            {
                TempFaceImage = null;
            }
            else
            {
                TempFaceImage = CharacterUtility.GetFaceImage(this, faceImageId).ToSecureUrl();
            }
            // Sent in both branches, carrying either the new URL or null, so other players see the
            // image cleared as well as set.
            var message = new CharacterDataMessage();
            message.Type = CharacterDataType.TempThumbnail;
            message.Value = TempFaceImage;
            UserDataManager.QuestNotesClient.SendMessage(message);
        }

        #endregion

        #region IDetailData

        /// <summary>
        /// The IDetailData members are implemented explicitly and are reachable only through that
        /// interface; each returns empty or null when no base character is set.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        string IDetailData.Content
        {
            get
            {
                if (CharacterBase == null)
                {
                    return "";
                }
                return CharacterBase.CreateCharacterContent(this);
            }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.Description
        {
            get { return CharacterBase == null ? null : CharacterBase.Description; }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TypeText
        {
            // Casts the base to IDetailData because TypeText is implemented explicitly on the base
            // as well.
            get { return CharacterBase == null ? "" : ((IDetailData)CharacterBase).TypeText; }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.ImageUrl
        {
            get { return CharacterBase == null ? null : CharacterBase.Image; }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.IllustratorName
        {
            get { return CharacterBase == null ? null : CharacterBase.Illustrator; }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TextRight
        {
            // Shows the level-synced level while sync is active, for example "Level 5" for
            // ActualLevel 5.
            get { return "Level " + GetActualLevel(); }
        }

        /// <summary>
        /// Returns an empty string rather than null when there is no base character.
        /// </summary>
        public string GetHelpText()
        {
            return CharacterBase == null ? "" : CharacterBase.GetHelpText();
        }

        #endregion
    }
}
