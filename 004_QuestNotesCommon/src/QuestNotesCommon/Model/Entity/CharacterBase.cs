/*
 * Holds one game character's stored record: six ability scores, level, profile text, picture
 * paths, equipment slot ids, and three tactics strings, plus its class, item, skill and drop
 * collections. Most scalar setters raise a change notification only when the value actually
 * changes, so bound views refresh without redundant events. The tactics strings and the Revision
 * JSON are exposed as typed views: AI lists through lazily created SerializedListProperty
 * wrappers, and RevisionData through a cached deserialized object. The IDetailData members build
 * the text of a character detail panel, and the Update methods change local state first, then send
 * CharacterDataMessage values through UserDataManager.QuestNotesClient and write a line to the log
 * view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Entity {
    using Range = QuestNotesCommon.Model.Target.Range;
    /// <summary>
    /// [DB]キャラクター（複合キー） AI AIReaction
    /// </summary>
    [DataContract(IsReference = true)]
    public class CharacterBase : StructuralObjectBase, IEntity, ISerializedCloneable, IDetailData {
        /// <summary>
        /// 冒険者レベルアップ時にもらえるCP
        /// </summary>
        public const int LevelUpCPBonus = 8;

        /// <summary>
        /// 限界レベル
        /// </summary>
        public const int LevelLimit = 30;

        /// <summary>
        /// アイテム所持上限
        /// </summary>
        public const int MaxItemCount = 100;

        /// <summary>
        /// スキル所持上限
        /// </summary>
        public const int MaxSkillCount = 100;

        /// <summary>
        /// NPCのプレフィックス
        /// </summary>
        public const string NonPlayerCharacterPrefix = "$";

        /// <summary>
        /// Starts a new character at level 1, side 1 and 10 in every ability score, with empty
        /// collections. DataContractSerializer does not run constructors, so these defaults apply
        /// only to instances created with new. A deserialized instance gets only the values its
        /// data carries.
        /// </summary>
        public CharacterBase() {
            Level = 1;
            Side = 1;
            Strength = 10;
            Intelligence = 10;
            Dexterity = 10;
            Sense = 10;
            Agility = 10;
            Constitution = 10;
            Character = new List<Character>();
            CharacterClass = new ObservableCollection<CharacterClass>();
            CharacterItem = new ObservableCollection<CharacterItem>();
            CharacterSkill = new ObservableCollection<CharacterSkill>();
            Drop = new List<Drop>();
        }

        /// <summary>
        /// Returns "[NoName]" when Name is null or empty, so lists and logs never show a blank
        /// entry.
        /// </summary>
        public override string ToString() {
            if (string.IsNullOrEmpty(Name)) {
                return "[NoName]";
            }
            return Name;
        }

        /// <summary>
        /// [DB]ID text
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Backing store for Name. Writing this field directly skips the change notification that
        /// bound views rely on.
        /// </summary>
        private string NameField;
        /// <summary>
        /// [DB]必須|ｷｬﾗｸﾀｰ名 text
        /// </summary>
        [Required(Message = "キャラクター名を入力してください。")]
        [DataMember]
        [InvalidCharacters(" ,　,@,$", Message = "キャラクター名に無効な文字が含まれています。")]
        public string Name {
            get { return NameField; }
            // Raises the notification only when the new value differs (ordinal string comparison),
            // so setting the same name twice fires one event. The same pattern is repeated for
            // every notifying property below.
            set {
                if (NameField != value) {
                    NameField = value;
                    RaisePropertyChanged(Capitalize.With("Name"));
                }
            }
        }

        /// <summary>
        /// Ability score fields have no range check here. ChangeStatusValue moves them by one step,
        /// and GetStatusValue reads them back.
        /// </summary>
        private int StrengthField;
        /// <summary>
        /// [DB]ｽﾃｰﾀｽ(ST) int
        /// </summary>
        [DataMember]
        public int Strength {
            get {
                return StrengthField;
            }
            set {
                if (StrengthField != value) {
                    StrengthField = value;
                    RaisePropertyChanged(Capitalize.With("Strength"));
                }
            }
        }

        private int IntelligenceField;
        /// <summary>
        /// [DB]ｽﾃｰﾀｽ(IN) int
        /// </summary>
        [DataMember]
        public int Intelligence {
            get {
                return IntelligenceField;
            }
            set {
                if (IntelligenceField != value) {
                    IntelligenceField = value;
                    RaisePropertyChanged(Capitalize.With("Intelligence"));
                }
            }
        }

        private int SenseField;
        /// <summary>
        /// [DB]ｽﾃｰﾀｽ(SE) int
        /// </summary>
        [DataMember]
        public int Sense {
            get {
                return SenseField;
            }
            set {
                if (SenseField != value) {
                    SenseField = value;
                    RaisePropertyChanged(Capitalize.With("Sense"));
                }
            }
        }

        private int DexterityField;
        /// <summary>
        /// [DB]ｽﾃｰﾀｽ(DE) int
        /// </summary>
        [DataMember]
        public int Dexterity {
            get {
                return DexterityField;
            }
            set {
                if (DexterityField != value) {
                    DexterityField = value;
                    RaisePropertyChanged(Capitalize.With("Dexterity"));
                }
            }
        }

        private int AgilityField;
        /// <summary>
        /// [DB]ｽﾃｰﾀｽ(AG) int
        /// </summary>
        [DataMember]
        public int Agility {
            get {
                return AgilityField;
            }
            set {
                if (AgilityField != value) {
                    AgilityField = value;
                    RaisePropertyChanged(Capitalize.With("Agility"));
                }
            }
        }

        private int ConstitutionField;
        /// <summary>
        /// [DB]ｽﾃｰﾀｽ(CO) int
        /// </summary>
        [DataMember]
        public int Constitution {
            get {
                return ConstitutionField;
            }
            set {
                if (ConstitutionField != value) {
                    ConstitutionField = value;
                    RaisePropertyChanged(Capitalize.With("Constitution"));
                }
            }
        }

        private string DescriptionField;
        /// <summary>
        /// [DB]解説 text
        /// </summary>
        [DataMember]
        public string Description {
            get {
                return DescriptionField;
            }
            set {
                if (DescriptionField != value) {
                    DescriptionField = value;
                    RaisePropertyChanged(Capitalize.With("Description"));
                }
            }
        }

        private string FaceImageField;
        /// <summary>
        /// [DB]顔画像 text
        /// </summary>
        [DataMember]
        [Resource(ResourceType.Picture)]
        public string FaceImage {
            get {
                return FaceImageField;
            }
            set {
                if (FaceImageField != value) {
                    FaceImageField = value;
                    RaisePropertyChanged(Capitalize.With("FaceImage"));
                }
            }
        }

        private string ImageField;
        /// <summary>
        /// [DB]立ち絵 text
        /// </summary>
        [DataMember]
        [Resource(ResourceType.Picture)]
        public string Image {
            get {
                return ImageField;
            }
            set {
                if (ImageField != value) {
                    ImageField = value;
                    RaisePropertyChanged(Capitalize.With("Image"));
                }
            }
        }

        /// <summary>
        /// Level is kept at most LevelLimit by GiveExperience, but a direct assignment is not
        /// clamped.
        /// </summary>
        private int LevelField;
        /// <summary>
        /// [DB]レベル int
        /// </summary>
        [DataMember]
        public int Level {
            get {
                return LevelField;
            }
            set {
                // A change here notifies Level first and then re-runs dependent player-character
                // logic. Assigning the same value again leaves both steps out.
                if (LevelField != value) {
                    LevelField = value;
                    RaisePropertyChanged(Capitalize.With("Level"));
                    // Assigning UsedCP its own current value runs the PlayerCharacter.UsedCP
                    // setter again after a level change, so anything that setter computes from the
                    // new level is re-evaluated. This is skipped for characters without a
                    // PlayerCharacter.
                    if (PlayerCharacter != null) {
                        PlayerCharacter.UsedCP = PlayerCharacter.UsedCP;
                    }
                }
            }
        }

        /// <summary>
        /// [DB]属性 text
        /// </summary>
        [DataMember]
        public string Attribute { get; set; }

        /// <summary>
        /// Nullable, so null is a third state next to true and false. A change from null to false
        /// counts as a change and raises the notification.
        /// </summary>
        private bool? SexField;
        /// <summary>
        /// [DB]性別 boolean
        /// </summary>
        [DataMember]
        public bool? Sex {
            get {
                return SexField;
            }
            set {
                if (SexField != value) {
                    SexField = value;
                    RaisePropertyChanged(Capitalize.With("Sex"));
                }
            }
        }

        private int AgeField;
        /// <summary>
        /// [DB]年齢 int
        /// </summary>
        [DataMember]
        public int Age {
            get {
                return AgeField;
            }
            set {
                if (AgeField != value) {
                    AgeField = value;
                    RaisePropertyChanged(Capitalize.With("Age"));
                }
            }
        }

        /// <summary>
        /// [DB]描いて text
        /// </summary>
        [DataMember]
        public string Illustrator { get; set; }

        /// <summary>
        /// The seven equipment slot properties, from EquipProtective through EquipSub3, each hold a
        /// single text value and notify on change like the score properties.
        /// </summary>
        private string EquipProtectiveField;
        /// <summary>
        /// [DB]武器1 text
        /// </summary>
        [DataMember]
        public string EquipProtective {
            get {
                return EquipProtectiveField;
            }
            set {
                if (EquipProtectiveField != value) {
                    EquipProtectiveField = value;
                    RaisePropertyChanged(Capitalize.With("EquipProtective"));
                }
            }
        }

        private string EquipProtective2Field;
        /// <summary>
        /// [DB]武器2 text
        /// </summary>
        [DataMember]
        public string EquipProtective2 {
            get {
                return EquipProtective2Field;
            }
            set {
                if (EquipProtective2Field != value) {
                    EquipProtective2Field = value;
                    RaisePropertyChanged(Capitalize.With("EquipProtective2"));
                }
            }
        }

        private string EquipProtective3Field;
        /// <summary>
        /// [DB]武器3 text
        /// </summary>
        [DataMember]
        public string EquipProtective3 {
            get {
                return EquipProtective3Field;
            }
            set {
                if (EquipProtective3Field != value) {
                    EquipProtective3Field = value;
                    RaisePropertyChanged(Capitalize.With("EquipProtective3"));
                }
            }
        }

        private string EquipLeftField;
        /// <summary>
        /// [DB]左手 text
        /// </summary>
        [DataMember]
        public string EquipLeft {
            get {
                return EquipLeftField;
            }
            set {
                if (EquipLeftField != value) {
                    EquipLeftField = value;
                    RaisePropertyChanged(Capitalize.With("EquipLeft"));
                }
            }
        }

        private string EquipRightField;
        /// <summary>
        /// [DB]右手 text
        /// </summary>
        [DataMember]
        public string EquipRight {
            get {
                return EquipRightField;
            }
            set {
                if (EquipRightField != value) {
                    EquipRightField = value;
                    RaisePropertyChanged(Capitalize.With("EquipRight"));
                }
            }
        }

        private string EquipSubField;
        /// <summary>
        /// [DB]装飾 text
        /// </summary>
        [DataMember]
        public string EquipSub {
            get {
                return EquipSubField;
            }
            set {
                if (EquipSubField != value) {
                    EquipSubField = value;
                    RaisePropertyChanged(Capitalize.With("EquipSub"));
                }
            }
        }

        private string EquipSub2Field;
        /// <summary>
        /// [DB]装飾2 text
        /// </summary>
        [DataMember]
        public string EquipSub2 {
            get {
                return EquipSub2Field;
            }
            set {
                if (EquipSub2Field != value) {
                    EquipSub2Field = value;
                    RaisePropertyChanged(Capitalize.With("EquipSub2"));
                }
            }
        }

        private string EquipSub3Field;
        /// <summary>
        /// [DB]装飾3 text
        /// </summary>
        [DataMember]
        public string EquipSub3 {
            get {
                return EquipSub3Field;
            }
            set {
                if (EquipSub3Field != value) {
                    EquipSub3Field = value;
                    RaisePropertyChanged(Capitalize.With("EquipSub3"));
                }
            }
        }

        /// <summary>
        /// [DB]作戦（アクション） text
        /// </summary>
        [DataMember]
        public string AI { get; set; }

        /// <summary>
        /// [DB]型 integer
        /// </summary>
        [DataMember]
        public int Type { get; set; }

        /// <summary>
        /// [DB]共有 boolean
        /// </summary>
        [DataMember]
        public bool IsSharable { get; set; }

        /// <summary>
        /// [DB]制作者 text
        /// </summary>
        [DataMember]
        public string Creator { get; set; }

        /// <summary>
        /// [DB]レベル調整 boolean
        /// </summary>
        [DataMember]
        public bool CanAdjustLevel { get; set; }

        /// <summary>
        /// プレイヤーキャラクターかどうか
        /// </summary>
        [XmlIgnore, DataMember]
        public bool IsPlayerCharacter { get; set; }

        /// <summary>
        /// [DB]作戦（リアクション） text
        /// </summary>
        [DataMember]
        public string AIReaction { get; set; }

        /// <summary>
        /// [DB]メッセージ text
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// [DB]部屋（複合キーのため非DB） text
        /// </summary>
        [DataMember, XmlIgnore]
        public string Room { get; set; }

        /// <summary>
        /// [DB]作戦（デフォルト） text
        /// </summary>
        [DataMember]
        public string AIDefault { get; set; }

        /// <summary>
        /// [DB]レアキャラクターのID（昇格前） text
        /// </summary>
        [DataMember]
        public string RareCharacterId { get; set; }

        /// <summary>
        /// [DB]ボスキャラクターのID（昇格前） text
        /// </summary>
        [DataMember]
        public string BossCharacterId { get; set; }

        /// <summary>
        /// [DB]プレイヤーキャラクターID（複合キー） text
        /// </summary>
        [DataMember]
        public string PlayerCharacterId { get; set; }

        /// <summary>
        /// [DB]リビジョン text, JSON
        /// </summary>
        [DataMember]
        public string Revision { get; set; }

        /// <summary>
        /// Created on first access and then reused, so every AIItemsReaction get and set goes
        /// through the same wrapper. The wrapper is bound to this instance and a lambda that reads
        /// AIReaction.
        /// </summary>
        private SerializedListProperty<AIItem> _serializeAIItemsReaction;
        private SerializedListProperty<AIItem> SerializeAIItemsReaction {
            get {
                if (_serializeAIItemsReaction == null) {
                    _serializeAIItemsReaction = new SerializedListProperty<AIItem>(this, () => AIReaction);
                }
                return _serializeAIItemsReaction;
            }
        }

        /// <summary>
        /// Reads the list from the AIReaction text through the wrapper. When the wrapper yields
        /// null, a new empty list is returned that is not stored anywhere, so items added to it are
        /// lost unless the list is assigned back through the setter.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public List<AIItem> AIItemsReaction {
            get {
                var value = SerializeAIItemsReaction.Get();
                if (value == null) {
                    return new List<AIItem>();
                }
                return value;
            }
            set {
                // Storing goes through the wrapper, the same path that UpdateAI uses when saving
                // reaction tactics.
                SerializeAIItemsReaction.Set(value);
            }
        }

        /// <summary>
        /// Same lazy wrapper pattern as for reactions, bound to the AI text.
        /// </summary>
        private SerializedListProperty<AIItem> _serializeAIItems;
        private SerializedListProperty<AIItem> SerializeAIItems {
            get {
                if (_serializeAIItems == null) {
                    _serializeAIItems = new SerializedListProperty<AIItem>(this, () => AI);
                }
                return _serializeAIItems;
            }
        }

        [IgnoreDataMember, XmlIgnore]
        public List<AIItem> AIItems {
            get {
                var value = SerializeAIItems.Get();
                if (value == null) {
                    return new List<AIItem>();
                }
                return value;
            }
            set {
                SerializeAIItems.Set(value);
            }
        }

        /// <summary>
        /// Same lazy wrapper pattern, bound to the AIDefault text.
        /// </summary>
        private SerializedListProperty<AIItem> _serializeAIItemsDefault;
        private SerializedListProperty<AIItem> SerializeAIItemsDefault {
            get {
                if (_serializeAIItemsDefault == null) {
                    _serializeAIItemsDefault = new SerializedListProperty<AIItem>(this, () => AIDefault);
                }
                return _serializeAIItemsDefault;
            }
        }

        [XmlIgnore, IgnoreDataMember]
        public List<AIItem> AIItemsDefault {
            get {
                var value = SerializeAIItemsDefault.Get();
                if (value == null) {
                    return new List<AIItem>();
                }
                return value;
            }
            set {
                SerializeAIItemsDefault.Set(value);
            }
        }

        /// <summary>
        /// [DB]陣営 int
        /// </summary>
        [DataMember]
        public int Side { get; set; }

        /// <summary>
        /// [DB]参照：プレイヤーキャラクター from(PlayerCharacterId to Id) plural(True)
        /// </summary>
        [DataMember]
        public virtual PlayerCharacter PlayerCharacter { get; set; }

        /// <summary>
        /// プレイアブルキャラクター
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public virtual List<Character> Character { get; set; }

        /// <summary>
        /// [DB]クラス
        /// </summary>
        [DataMember]
        public virtual ObservableCollection<CharacterClass> CharacterClass { get; set; }

        /// <summary>
        /// [DB]所持品
        /// </summary>
        [XmlIgnore, DataMember]
        public virtual ObservableCollection<CharacterItem> CharacterItem { get; set; }

        /// <summary>
        /// [DB]習得スキル
        /// </summary>
        [DataMember]
        public virtual ObservableCollection<CharacterSkill> CharacterSkill { get; set; }

        /// <summary>
        /// [DB]ドロップ
        /// </summary>
        [DataMember]
        public virtual List<Drop> Drop { get; set; }

        /// <summary>
        /// Typed view of Side. Reading converts the stored int with ToEnum, and writing casts the
        /// enum back to int, so Side stays the stored value. Side is an auto property, so a change
        /// here raises no notification.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public AISideType AISide {
            get {
                return Side.ToEnum<AISideType>();
            }
            set {
                Side = (int)value;
            }
        }

        /// <summary>
        /// Typed view of the integer Type column, with the same conversion in both directions as
        /// AISide.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public CharacterType CharacterType {
            get {
                return Type.ToEnum<CharacterType>();
            }
            set {
                Type = (int)value;
            }
        }

        /// <summary>
        /// Deserialized view of the Revision JSON, cached in revisionData after the first
        /// successful read. Once cached, later direct assignments to Revision are not reflected
        /// here until RevisionData itself is assigned.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public RevisionData RevisionData {
            get {
                if (revisionData != null) return revisionData;
                revisionData = Revision.Deserialize<RevisionData>();
                // When Revision is null or does not deserialize, a default object is built and
                // cached. It is not serialized back into Revision, so the stored text stays
                // unchanged until a setter call.
                if (revisionData == null) {
                    revisionData = new RevisionData();
                    revisionData.Will = 3;
                    revisionData.AP = 7;
                    // HP and SP both start at LevelLimit, which is 30.
                    revisionData.HP = CharacterBase.LevelLimit;
                    revisionData.SP = CharacterBase.LevelLimit;
                    revisionData.Move = 2;
                    revisionData.AtkDice = 1;
                    revisionData.Range = 1;
                    return revisionData;
                }
                return revisionData;
            }
            // A non-null value replaces the cache and is also serialized into Revision. A null
            // value only clears the cache and leaves Revision as it was, so the next read
            // deserializes the old text again.
            set {
                revisionData = value;
                if (value != null) {
                    string s = value.Serialize<RevisionData>();
                    Revision = s;
                }
            }
        }
        private RevisionData revisionData;

        #region IDetailData
        /// <summary>
        /// Builds a throwaway Character that points back to this instance, with a new BoardObject,
        /// so that CreateCharacterContent can be used for a template that has no placed character.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        string IDetailData.Content {
            get {
                var c = new Character();
                c.Id = this.Id;
                c.CharacterBase = this;
                c.BoardObject = new BoardObject();
                return CreateCharacterContent(c);
            }
        }

        /// <summary>
        /// Returns the detail panel text: three lines of numeric stats, then, for player
        /// characters, equipped items and available skills. The numbers come from the passed
        /// character's revision data, while the player check and the skill list come from this
        /// instance.
        /// </summary>
        public string CreateCharacterContent(Character character) {
            // Refreshes the character's revision data first, so that the values read from it on
            // the next line are current rather than cached ones.
            character.RefreshRevision();
            System.Text.StringBuilder content = new System.Text.StringBuilder();
            RevisionData rev = character.RevisionData;
            // Each number is padded on the right to six characters to roughly line up the columns.
            // PadRight does not cut off longer values, so a seven-digit HP pushes the rest of the
            // line to the right.
            content.AppendLine(string.Format("HP:{0} SP:{1} AP:{2}", rev.HP.ToString().PadRight(6), rev.SP.ToString().PadRight(6), rev.AP.ToString().PadRight(6)));

            // Dice and bonus pairs are turned into display text with no modifier applied. The
            // result can be empty, which the loop below replaces.
            var atk = TextUtility.GetDiceValueText(rev.AtkDice, rev.Atk, false, DiceModifierType.None);
            var matk = TextUtility.GetDiceValueText(rev.MatkDice, rev.Matk, false, DiceModifierType.None);
            var hit = TextUtility.GetDiceValueText(rev.HitDice, rev.Hit, false, DiceModifierType.None);
            var flee = TextUtility.GetDiceValueText(rev.FleeDice, rev.Flee, false, DiceModifierType.None);
            var resist = TextUtility.GetDiceValueText(rev.ResistDice, rev.Resist, false, DiceModifierType.None);
            var move = rev.Move.ToString();
            var range = new Range(rev.Range, rev.MinRange).ToString();
            // The order of this list fixes the index that each label uses in the three AppendLine
            // calls below: 0 to 2 are ATK, MATK and HIT, 3 to 5 are DEF, MDEF and FLEE, and 6 to 8
            // are RESI, MOVE and RANG.
            var ss = new List<string>() { atk, matk, hit, rev.Def.ToString(), rev.Mdef.ToString(), flee, resist, move, range };
            for (int i = 0; i < ss.Count; i++) {
                // An empty value is shown as "0" so that no column is left blank.
                if (string.IsNullOrEmpty(ss[i])) {
                    ss[i] = "0";
                }
                // Spaces are removed before padding, so a value such as "1 + 2" becomes "1+2" and
                // is padded to "1+2   ", which is six characters.
                ss[i] = ss[i].Replace(" ", "").PadRight(6);
            }
            content.AppendLine(string.Format("ATK:{0} MATK:{1} HIT:{2}", ss[0], ss[1], ss[2]));
            content.AppendLine(string.Format("DEF:{0} MDEF:{1} FLEE:{2}", ss[3], ss[4], ss[5]));
            content.AppendLine(string.Format("RESI:{0} MOVE:{1} RANG:{2}", ss[6], ss[7], ss[8]));

            // Checks this.IsPlayerCharacter rather than a flag on the passed character, so the
            // same Character gets an equipment section only through a player template.
            if (IsPlayerCharacter) {
                content.AppendLine("[装備]");
                // Equipped items may contain null entries for empty slots. These are skipped so
                // that each output line is one item, showing its icon followed by its link text.
                var items = character.Equip.GetEquippedItems();
                foreach (var i in items) {
                    if (i == null) continue;
                    content.Append(i.ToIconExpression());
                    content.AppendLine(i.ToLinkString(true));
                }
                content.AppendLine("[スキル]");
                // Only skills for which IsAvailable returns true are listed, in the order given by
                // CharacterUtility.OrderSkills.
                var usableSkills = CharacterUtility.OrderSkills(CharacterSkill.Where(p => p.IsAvailable()));
                foreach (var i in usableSkills) {
                    content.Append(i.ToIconExpression());
                    content.AppendLine(i.ToLinkString(true));
                }
            }

            return content.ToString();
        }

        /// <summary>
        /// The label begins with either the player prefix and the class text, or the character
        /// prefix and the label text of CharacterType.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TypeText {
            get {
                if (IsPlayerCharacter) {
                    return "プレイヤーキャラクター - " + GetCharacterClassText();
                }
                return "キャラクター - " + LabelAttribute.GetText<CharacterType>(CharacterType, null);
            }
        }

        /// <summary>
        /// Computed from the class collection on every read. The empty setter accepts and discards
        /// assignments, and views learn of changes only through RefreshClassState.
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public string ClassHeader { get { return GetCharacterClassText(); } set { } }

        /// <summary>
        /// Returns the icon of the first enabled class, with main classes placed first because
        /// OrderByDescending on a bool sorts true before false. Returns an empty string when no
        /// class is enabled.
        /// </summary>
        [Bindable, XmlIgnore, IgnoreDataMember]
        public string ClassIcon {
            get {
                var cc = CharacterClass.Where(p => p.IsEnabled).OrderByDescending(p => p.IsMainClass).FirstOrDefault();
                if (cc != null) {
                    return cc.Class.Icon;
                }
                return "";
            }
            set { }
        }

        /// <summary>
        /// フレンズかどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public bool IsFriend {
            // A character without a PlayerCharacter is never a friend. Otherwise the check looks
            // in the current user's friend list, which is reached through
            // UserDataManager.Character, for an accepted entry whose target has this
            // PlayerCharacter's Id.
            get {
                if (PlayerCharacter == null) return false;
                return UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Where(p => p.IsAccepted).Any(p => p.PlayerCharacterTarget.Id == PlayerCharacter.Id);
            }
            set { }
        }

        /// <summary>
        /// Returns null when no class is both enabled and marked as main.
        /// </summary>
        public CharacterClass GetMainClass() {
            return CharacterClass.Where(p => p.IsEnabled && p.IsMainClass).FirstOrDefault();
        }

        /// <summary>
        /// Joins the names of up to two enabled classes with "/", main class first, for example
        /// "A/B" where A is the main class. Returns "-" when there is no name to show.
        /// </summary>
        public string GetCharacterClassText() {
            var header = "";
            // Take(2) runs before the sort, so only the first two enabled classes in collection
            // order are considered. A main class stored third is therefore left out of the header.
            var cc = CharacterClass.Where(p => p.IsEnabled).Take(2).OrderByDescending(p => p.IsMainClass);
            foreach (var i in cc) {
                // Entries whose Class is null are skipped, so the result may contain only one
                // name, or none and therefore "-".
                if (i.Class != null) {
                    if (string.IsNullOrEmpty(header)) {
                        header = i.Class.Name;
                    } else {
                        header = header + "/" + i.Class.Name;
                    }
                }
            }
            if (string.IsNullOrEmpty(header)) {
                return "-";
            }
            return header;
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.ImageUrl {
            get { return Image; }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.IllustratorName {
            get { return Illustrator; }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TextRight {
            // Produces text such as "Level 12" from the current Level.
            get { return "Level " + Level; }
        }

        [XmlIgnore, IgnoreDataMember]
        Uri IDetailData.ThumbnailImageUri {
            // The face image path is converted by CreateOrDefault, whose handling of empty or
            // invalid paths decides what thumbnail the panel gets.
            get {
                return FaceImage.CreateOrDefault();
            }
        }
        #endregion

        #region ゲームロジック ステータス・AI
        /// <summary>
        /// マスタークラスかどうか
        /// </summary>
        public bool IsMaster() {
            // Looks at every class entry, enabled or not, for the ClassId "Master".
            return CharacterClass.Any(p => p.ClassId == "Master");
        }

        public string GetHelpText() {
            // Gives the name in brackets, directly followed by the description, for example
            // "[Name]Text".
            return string.Format("[{0}]{1}", Name, Description);
        }

        /// <summary>
        /// 経験値を得る
        /// </summary>
        /// <param name="value"></param>
        /// <returns>レベルアップしたかどうか</returns>
        public bool GiveExperience(int value) {
            // Only player characters gain experience, so for others this returns false without any
            // change.
            if (PlayerCharacter == null) return false;
            PlayerCharacter.Experience += value;
            // The requirement is computed for the current level, before any increase, and the
            // check passes only while Level is below LevelLimit.
            var reqExp = QuestNotesCommon.Model.Character.Level.GetRequireExperience(this);
            // At most one level is gained per call. For example, with Experience 80, a gain of 50
            // and a requirement of 100, the total is 130, so Experience becomes 30, Level goes up
            // by one and the method returns true. At LevelLimit, experience keeps adding up
            // without being reduced.
            if (PlayerCharacter.Experience >= reqExp && Level < LevelLimit) {
                PlayerCharacter.Experience -= reqExp;
                // Level++ goes through the Level setter, which sends the Level notification and
                // re-runs the UsedCP setter.
                Level++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 経験値加算により一定値上回るかどうか
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool CanGetHonorByOverExperience(int value) {
            // Tells whether adding value at the level cap crosses a multiple of 100. For example,
            // 250 plus 60 goes from bucket 2 to bucket 3, which gives true, while 250 plus 40
            // stays in bucket 2. Experience is read before value is added, so this has to be
            // called before GiveExperience with the same value. Below the cap it is always false.
            if (PlayerCharacter == null) return false;
            if (Level == LevelLimit) {
                var before = PlayerCharacter.Experience / 100;
                var after = (PlayerCharacter.Experience + value) / 100;
                return before != after;
            }
            return false;
        }

        /// <summary>
        /// 顔画像お気に入りを
        /// 更新する
        /// </summary>
        public void UpdateTempFaceIds() {
            // Sends the player's current TempFaceIds as they are. PlayerCharacter must not be
            // null, because it is dereferenced without a check.
            var message = new CharacterDataMessage();
            message.Value = PlayerCharacter.TempFaceIds;
            message.Type = CharacterDataType.TempFaceIconIds;
            UserDataManager.QuestNotesClient.SendMessage(message);
        }

        /// <summary>
        /// 顔画像、または立ち絵URL
        /// を更新する
        /// </summary>
        public void UpdateImage(UploadType type) {
            // For CharacterThumb, the fingerprinted face image URL is sent. Any other upload type
            // sends the full image URL instead. In both cases a second message with the
            // illustrator name follows, so the credit is updated together with the picture.
            if (type == UploadType.CharacterThumb) {
                var m = new CharacterDataMessage();
                m.Value = FaceImage.GetFingerPrintedUri().ToUrlString();
                m.Type = CharacterDataType.Thumbnail;
                UserDataManager.QuestNotesClient.SendMessage(m);
                var m2 = new CharacterDataMessage();
                m2.Value = Illustrator;
                m2.Type = CharacterDataType.Illustrator;
                UserDataManager.QuestNotesClient.SendMessage(m2);
            } else {
                var m3 = new CharacterDataMessage();
                m3.Value = Image.GetFingerPrintedUri().ToUrlString();
                m3.Type = CharacterDataType.Image;
                UserDataManager.QuestNotesClient.SendMessage(m3);
                var m4 = new CharacterDataMessage();
                m4.Value = Illustrator;
                m4.Type = CharacterDataType.Illustrator;
                UserDataManager.QuestNotesClient.SendMessage(m4);
            }
            // The log line is written after the messages have been handed to the client, so it
            // records that they were sent and not that the server confirmed them.
            UserDataManager.MainView.LogView.AddMessage("画像を更新しました。");
        }

        /// <summary>
        /// ライセンスデータを
        /// 更新する
        /// </summary>
        public void UpdateLicense(LicenseData license) {
            // LicenseData is assigned before the message is built, so the License value sent is
            // whatever that property yields after the assignment. PlayerCharacter must not be
            // null.
            PlayerCharacter.LicenseData = license;
            var m = new CharacterDataMessage();
            m.Value = PlayerCharacter.License;
            m.Type = CharacterDataType.License;
            UserDataManager.QuestNotesClient.SendMessage(m);
            UserDataManager.MainView.LogView.AddMessage("ライセンスを更新しました。");
        }

        /// <summary>
        /// 共有情報を更新する
        /// </summary>
        /// <param name="isSharable"></param>
        public void UpdateSharable(bool isSharable) {
            // Returns early when the value is unchanged, so the tutorial, the message and the log
            // line all happen only on an actual change.
            if (isSharable == this.IsSharable) return;
            TutorialUtility.ShowTutorial(TutorialType.CharacterSharable);

            IsSharable = isSharable;
            var m = new CharacterDataMessage();
            // The bool is sent as its ToString text, "True" or "False".
            m.Value = IsSharable.ToString();
            m.Type = CharacterDataType.IsShareable;
            UserDataManager.QuestNotesClient.SendMessage(m);
            UserDataManager.MainView.LogView.AddMessage("共有を更新しました。");
        }

        /// <summary>
        /// 解説を更新する
        /// </summary>
        /// <param name="description"></param>
        /// <param name="messageText"></param>
        public void UpdateDescription(string description, string messageText) {
            // Both fields are set locally before sending. Only Description raises a change
            // notification, because Message is an auto property.
            Message = messageText;
            Description = description;

            // Two separate messages are sent, description first and then message text, each tagged
            // with its own CharacterDataType.
            var m = new CharacterDataMessage();
            m.Value = this.Description;
            m.Type = CharacterDataType.Description;
            UserDataManager.QuestNotesClient.SendMessage(m);
            var m2 = new CharacterDataMessage();
            m2.Value = Message;
            m2.Type = CharacterDataType.Message;
            UserDataManager.QuestNotesClient.SendMessage(m2);
            UserDataManager.MainView.LogView.AddMessage("文章を更新しました。");
        }

        /// <summary>
        /// クラスの状態を更新通知
        /// </summary>
        public void RefreshClassState() {
            // ClassIcon and ClassHeader are computed and do not notify by themselves, so this call
            // is needed after the class collection or a class's enabled or main state changes.
            RaisePropertyChanged(Capitalize.With("ClassIcon"));
            RaisePropertyChanged(Capitalize.With("ClassHeader"));
        }

        /// <summary>
        /// AIをキャッシュする
        /// </summary>
        public IEnumerable<Task> PrepareAIItem () {
            // The method is a lazy iterator, so nothing is prepared until the result is
            // enumerated. Each step calls Prepare on one item, covering actions, then reactions,
            // then defaults, and yields its task. The caller decides whether to await the tasks
            // together or one by one.
            foreach (var i in AIItems) {
                yield return i.Prepare();
            }
            foreach (var i in AIItemsReaction) {
                yield return i.Prepare();
            }
            foreach (var i in AIItemsDefault) {
                yield return i.Prepare();
            }
        }

        /// <summary>
        /// The six ability scores are read directly. Any other status is looked up by reflection
        /// through a property whose name equals the enum member's name.
        /// </summary>
        public int GetStatusValue(Statuses status) {
            if (status == Statuses.Strength) { return Strength; }
            if (status == Statuses.Dexterity) { return Dexterity; }
            if (status == Statuses.Intelligence) { return Intelligence; }
            if (status == Statuses.Agility) { return Agility; }
            if (status == Statuses.Constitution) { return Constitution; }
            if (status == Statuses.Sense) { return Sense; }
            var value = 0;
            // When no such property exists, or its value does not parse as an int, the result
            // stays 0, because TryParse also sets the output to 0 when it fails.
            object o = ReflectionUtility.GetPropertyValue(this, status.ToString());
            if (o != null) {
                int.TryParse(o.ToString(), out value);
            }
            return value;
        }

        /// <summary>
        /// Moves one of the six ability scores by plus or minus 1 through its setter, which raises
        /// the change notification. Any other status value is silently ignored, and no bounds are
        /// enforced.
        /// </summary>
        public void ChangeStatusValue(Statuses status, bool isUp = true) {
            var add = 1;
            if (!isUp) {
                add = -1;
            }
            if (status == Statuses.Strength) { Strength += add; }
            if (status == Statuses.Dexterity) { Dexterity += add; }
            if (status == Statuses.Intelligence) { Intelligence += add; }
            if (status == Statuses.Agility) { Agility += add; }
            if (status == Statuses.Constitution) { Constitution += add; }
            if (status == Statuses.Sense) { Sense += add; }
        }

        /// <summary>
        /// 作戦を更新する
        /// </summary>
        /// <param name="items"></param>
        public void UpdateAI(IEnumerable<AIItem> items, bool isReaction) {
            // items is enumerated once for serialization and again by ToList below, so it should
            // be a materialized collection if enumerating it has side effects or changes its
            // result.
            var s = items.SerializeList();
            var message = new CharacterDataMessage();
            message.Value = s;
            // Only one of the two lists is replaced, chosen by isReaction, and the message type
            // matches so that the receiver stores the text in the matching column.
            if (isReaction) {
                AIItemsReaction = items.ToList();
                message.Type = CharacterDataType.AIReaction;
                UserDataManager.MainView.LogView.AddMessage("作戦（リアクション）を保存しました。");
            } else {
                AIItems = items.ToList();
                message.Type = CharacterDataType.AI;
                UserDataManager.MainView.LogView.AddMessage("作戦（アクション）を保存しました。");
            }
            // The message is sent after the local list and the log line are updated, so the local
            // state already shows the new tactics even if sending fails.
            UserDataManager.QuestNotesClient.SendMessage(message);
        }
        #endregion
    }
}
