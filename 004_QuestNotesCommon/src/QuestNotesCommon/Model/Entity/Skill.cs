/*
 * Holds one skill definition as serializable data and turns it into display text and a
 * learnability check. Integer codes for type, timing, limit and target are stored for
 * serialization and exposed again as enums through casting wrapper properties. The Inherit and
 * Effect strings back lazily created serialized list wrappers that yield the prerequisite and
 * effect lists. GetContent reads those lists and the numeric costs, adjusted by a RevisionData
 * built from the effects, to build the detail text that both IDetailData.Content and GetHelpText
 * return. CanMaster checks the prerequisite list against a character's learned skills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Utility;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity {

    /// <summary>
    /// IsReference = true makes data contract serialization keep object identity, so a skill shared
    /// by several CharacterSkill entries is written once and referenced.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Skill : PhoneGapSharpCore.StructuralObjectBase, IEntity, ISerializedCloneable, IDetailData {

        public static readonly int NonActiveSkillAP = 100;

        /// <summary>
        /// Starts CharacterSkill as an empty list so callers can add to it without a null check.
        /// </summary>
        public Skill() {
            CharacterSkill = new List<CharacterSkill>();
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Raw string that InheritDataList is read from through SerializedInheritDataList.
        /// </summary>
        [DataMember]
        public string Inherit { get; set; }

        [DataMember]
        public string RequireClass { get; set; }

        /// <summary>
        /// Raw string behind EffectList; assigning EffectList writes back through the same wrapper.
        /// </summary>
        [DataMember]
        public string Effect { get; set; }

        [DataMember]
        public int MaxLevel { get; set; }

        [DataMember]
        public string Description { get; set; }
        [Resource(ResourceType.Picture)]
        [DataMember]
        public string ThumbnailUrl { get; set; }

        [Resource(ResourceType.Picture)]
        [DataMember]
        public string Image { get; set; }

        [DataMember]
        public string Illustrator { get; set; }

        [DataMember]
        public int AP { get; set; }

        [DataMember]
        public int Wait { get; set; }

        [DataMember]
        public int Delay { get; set; }

        [DataMember]
        public int SP { get; set; }

        [DataMember]
        public int Range { get; set; }

        [DataMember]
        public int Hit { get; set; }

        [DataMember]
        public string EffectText { get; set; }

        [DataMember]
        public int HitDice { get; set; }

        [DataMember]
        public string Creator { get; set; }

        [DataMember]
        public bool IsSharable { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public int TimingType { get; set; }

        [DataMember]
        public bool IsRangeFixed { get; set; }

        [DataMember]
        public bool IsEnableUserLevelup { get; set; }

        [DataMember]
        public int Speed { get; set; }

        [DataMember]
        public bool IsSpell { get; set; }

        [DataMember]
        public int Will { get; set; }

        [DataMember]
        public int HP { get; set; }

        [DataMember]
        public int MinRange { get; set; }

        [DataMember]
        public bool IsDisableToObject { get; set; }

        [DataMember]
        public bool IsEnableToFailedAction { get; set; }

        [DataMember]
        public int TargetType { get; set; }

        /// <summary>
        /// Enum view over the integer TargetType: the getter converts with ToEnum and the setter
        /// stores the enum's integer value, so the two never disagree. Data contract output carries
        /// both forms, while XML keeps only the integer.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public TargetType TargetSpecialType {
            get { return TargetType.ToEnum<TargetType>(); }
            set { TargetType = (int)value; }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        virtual public List<CharacterSkill> CharacterSkill { get; set; }

        [DataMember]
        public int LimitType { get; set; }

        [XmlIgnore]
        [DataMember]
        public SkillLimitType SkillLimitType {
            get { return LimitType.ToEnum<SkillLimitType>(); }
            set { LimitType = (int)value; }
        }

        [XmlIgnore]
        [DataMember]
        public SkillTimingType SkillTimingType {
            get { return TimingType.ToEnum<SkillTimingType>(); }
            set { TimingType = (int)value; }
        }

        [XmlIgnore]
        [DataMember]
        public SkillType SkillType {
            get { return Type.ToEnum<SkillType>(); }
            set { Type = (int)value; }
        }

        SerializedListProperty<SkillInheritData> _serializeInheritDataList;
        /// <summary>
        /// Created on first access and then reused; the lambda reads Inherit each time it is
        /// evaluated, not a copy taken at construction.
        /// </summary>
        private SerializedListProperty<SkillInheritData> SerializedInheritDataList {
            get {
                if (_serializeInheritDataList == null)
                    _serializeInheritDataList = new SerializedListProperty<SkillInheritData>(this, () => Inherit);
                return _serializeInheritDataList;
            }
        }

        [XmlIgnore]
        public List<SkillInheritData> InheritDataList {
            get { return SerializedInheritDataList.Get(); }
        }

        SerializedListProperty<EffectData> _serializeEffectList;
        private SerializedListProperty<EffectData> SerializedEffectList {
            get {
                if (_serializeEffectList == null)
                    _serializeEffectList = new SerializedListProperty<EffectData>(this, () => Effect);
                return _serializeEffectList;
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        public List<EffectData> EffectList {
            get { return SerializedEffectList.Get(); }
            set { SerializedEffectList.Set(value); }
        }

        /// <summary>
        /// Builds the multi-line detail text for the given effects, adding their revision modifiers
        /// to the skill's base numbers before printing them.
        /// </summary>
        internal string GetContent(IEnumerable<EffectData> effect) {
            // The revision collects modifiers from the passed effects; its totals are added to
            // Hit, HitDice, Speed, MinRange and Range below.
            var revision = new RevisionData();

            revision.ApplyRevisionEffect(effect, null);

            var sb = new System.Text.StringBuilder();

            // Everything in this block is for non-passive skills; passive skills get only the
            // effect text from the block further down, and the two conditions never both hold.
            if (SkillTimingType != SkillTimingType.Passive) {

                // The choice between effect text and the no-effect label depends on the skill's
                // own EffectList, while the text itself comes from the effect argument.
                if (EffectList.Count != 0) {

                    if (SkillTimingType == SkillTimingType.Action) {
                        // The hit line appears only for Action skills and only when dice or flat
                        // total is nonzero; for example HitDice 1 with Hit 0 and no revision still
                        // prints it.
                        if ((Hit + revision.Hit != 0) || (HitDice + revision.HitDice != 0)) {

                            var hitValueText = TextUtility.GetDiceValueText(HitDice + revision.HitDice, Hit + revision.Hit);

                            var t = string.Format("命中判定に {0}の修正を与える。", hitValueText);

                            sb.Append(t);
                        }
                    }

                    var builder = new QuestNotesCommon.Effect.EffectStringBuilder() { TimingType = SkillTimingType };

                    var content = builder.GetEffectText(effect);
                    sb.AppendLine(content);
                }
                else {
                    sb.AppendLine("(効果なし)");
                }

                // Dodge and resist labels come from RecurrenceCheck over the effects; when both
                // are true they are joined by a separator, and when neither is, no line is added.
                if (SkillTimingType == SkillTimingType.Action) {
                    bool isDodgeEffect = QuestNotesCommon.Utility.EffectUtility.RecurrenceCheck(effect, p => p.IsDodgeable);
                    bool isResistEffect = QuestNotesCommon.Utility.EffectUtility.RecurrenceCheck(effect, p => p.IsResistable);

                    var t = "";
                    if (isDodgeEffect) t += "回避可";
                    if (isResistEffect) {
                        if (!string.IsNullOrEmpty(t)) t += "・";
                        t += "抵抗可";
                    }
                    if (!string.IsNullOrEmpty(t)) sb.AppendLine(t);
                }

                if (IsDisableToObject) {
                    sb.AppendLine("(オブジェクトには効果なし)");
                }

                if (IsEnableToFailedAction) {
                    sb.AppendLine("(無効アクションにも発動する)");
                }

                if (Will + revision.Will != 0) {
                    sb.Append(string.Format("Will:{0}　", Will - revision.Will));
                }

                if (HP + revision.HP != 0) {
                    sb.Append(string.Format("HP:{0}　", HP - revision.HP));
                }

                if (SP + revision.SP != 0) {
                    sb.Append(string.Format("SP:{0}　", SP - revision.SP));
                }

                sb.Append(string.Format("AP:{0}　", AP - revision.AP));

                if (Speed + revision.Speed != 0) {
                    // Speed is printed as base plus revision and omitted when the total is zero.
                    sb.Append(string.Format("スピード:{0}　", Speed + revision.Speed));
                }

                if (MinRange + revision.MinRange != 0) {
                    // A fixed range prints the total as an absolute value; otherwise it is shown
                    // as a plus correction, e.g. MinRange 1 with revision 1 and IsRangeFixed false
                    // prints a correction of +2.
                    if (IsRangeFixed) {
                        sb.Append(string.Format("最小レンジ:{0}　", MinRange + revision.MinRange));
                    }
                    else {
                        sb.Append(string.Format("最小レンジ補正:+{0}　", MinRange + revision.MinRange));
                    }
                }

                // A self-targeting skill replaces all range output with the self label, regardless
                // of Range.
                if (TargetSpecialType == QuestNotesCommon.Model.Action.TargetType.Own) {
                    sb.Append(string.Format("レンジ:自分　"));
                }
                else {
                    // Range is shown only when base plus revision is nonzero; Range 0 with
                    // revision 2 and not fixed prints a correction of +2.
                    if (Range + revision.Range != 0) {
                        if (IsRangeFixed) {
                            sb.Append(string.Format("レンジ:{0}　", Range + revision.Range));
                        }
                        else {
                            sb.Append(string.Format("レンジ補正:+{0}　", Range + revision.Range));
                        }
                    }
                }

                // The location-only note follows the range text on the same line.
                if (TargetSpecialType == QuestNotesCommon.Model.Action.TargetType.Location) {
                    sb.Append("(地点指定のみ)");
                }

                // A limit line appears only for limit types other than NoLimit, using the text
                // from LabelAttribute.
                if (SkillLimitType != SkillLimitType.NoLimit) {
                    sb.AppendLine(LabelAttribute.GetText(SkillLimitType, null));
                }

                // Ends the cost line and leaves a blank separator after the non-passive section.
                sb.Append(Environment.NewLine);
            }
            if (this.SkillTimingType == Enums.SkillTimingType.Passive) {
                // Passive skills show only the effect text, with no costs, ranges or hit line, and
                // nothing at all when EffectList is empty.
                if (EffectList.Count != 0) {
                    var builder = new QuestNotesCommon.Effect.EffectStringBuilder() { TimingType = SkillTimingType };

                    var content = builder.GetEffectText(effect);
                    sb.AppendLine(content);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Falls back to a placeholder so lists never show an empty entry when Name is null or
        /// empty.
        /// </summary>
        public override string ToString() {
            if (string.IsNullOrEmpty(Name)) return "[NoName]";
            else return Name;
        }

        #region IEntity Members

        [IgnoreDataMember]
        [XmlIgnore]
        public ActionType ActionType {
            // Every skill reports ActionType.Skill.
            get { return ActionType.Skill; }
        }
        #endregion

        #region IDetailData Members

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.Name {
            get { return Name; }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.Content {
            // Same text as GetHelpText: GetContent run over the skill's own EffectList.
            get { return GetContent(EffectList); }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        string IDetailData.TypeText {
            get {
                // Combines a fixed prefix with the timing type's label and adds a spell suffix
                // when IsSpell is set.
                var text = "スキル - " + LabelAttribute.GetText(SkillTimingType, null);

                if (IsSpell) text += "・魔法";

                return text;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        string IDetailData.ImageUrl {
            get { return this.Image; }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.IllustratorName {
            get { return this.Illustrator; }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.TextRight {
            // Skills show nothing in the right-hand text slot.
            get { return ""; }
        }
        #endregion
        [XmlIgnore]
        [IgnoreDataMember]
        public Uri ThumbnailImageUri {
            // Returns null when no dependency provider is set, a bundled default image path when
            // ThumbnailUrl is empty, and otherwise the URL parsed by UriUtility.CreateOrDefault.
            get {
                if (DependencyUtility.Current == null)
                    return null;
                if (string.IsNullOrEmpty(this.ThumbnailUrl))
                    return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath("Image/book_48.png"));
                return UriUtility.CreateOrDefault(this.ThumbnailUrl);
            }
        }

        public string GetHelpText() {
            return this.GetContent(this.EffectList);
        }

        /// <summary>
        /// Returns true only if every prerequisite in InheritDataList holds for the character; an
        /// empty list passes. A normal entry needs the skill learned at least at its Level, while a
        /// reversed entry needs the skill unlearned or below that Level.
        /// </summary>
        public bool CanMaster(Character character) {
            foreach (var item in InheritDataList) {

                // FirstOrDefault gives null when the character has not learned the skill, which
                // sends control to the else branch.
                var characterSkill = character.CharacterBase.CharacterSkill.Where(p => p.Skill.Id == item.SkillId).FirstOrDefault();

                if (characterSkill != null) {
                    // Reversed entry with the level reached fails: item Level 3 and learned level
                    // 3 returns false, while learned level 2 falls through and continues.
                    if (item.IsReversed && characterSkill.Level >= item.Level) return false;

                    // Normal entry passes only when the learned level reaches item.Level; level 2
                    // against a required 3 returns false.
                    if (item.IsReversed || (characterSkill.Level >= item.Level)) continue;
                    else return false;
                }
                else {
                    // A missing skill satisfies a reversed entry but fails a normal one.
                    if (item.IsReversed) continue;
                    else return false;
                }
            }

            return true;
        }
    }
}
