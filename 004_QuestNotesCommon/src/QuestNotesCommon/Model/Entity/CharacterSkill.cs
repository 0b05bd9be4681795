/*
 * Represents one skill held by a character: it links a Skill definition to a character, with a
 * level, a serialized string of the skill's own effects and an optional customization string. Cost
 * values (SP, HP, AP) start from the Skill's base value, subtract OriginalRevisionData, which
 * RefreshRevision rebuilds from the combined effect list, and then subtract RevisionData, clamping
 * at zero after each step. Display members prefer non-empty CustomizeData fields and otherwise
 * fall back to the Skill. Invoke checks availability, the scene and the tactics mode, then builds
 * and activates an action or a reaction, or writes a refusal to the log view. HitDice, Hit, Speed,
 * the range members, EffectText and CanLevelUp read Skill with no null check, so Skill must be set
 * before they are used.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PhoneGapSharpCore.Json;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Entity
{
    using Json = PhoneGapSharpCore.Json;
    /// <summary>
    /// IsReference=true makes the data contract serializer keep shared references and cycles as
    /// references rather than writing duplicate copies of an object.
    /// </summary>
    [DataContract(IsReference=true)]
    public class CharacterSkill : PhoneGapSharpCore.StructuralObjectBase, QuestNotesCommon.Interface.IEntity, QuestNotesCommon.Interface.ISerializedCloneable, QuestNotesCommon.Interface.IEffectableData, QuestNotesCommon.Interface.IDetailData, QuestNotesCommon.Interface.ILocalable, QuestNotesCommon.Interface.ICustomizable
    {
        // フィールド
        private int LevelField;

        /// <summary>
        /// Raw customization text; CustomizeData reads it through a lazily built wrapper, which the
        /// Customize setter discards.
        /// </summary>
        private String _customize;

        // コンストラクタ
        public CharacterSkill()
        {
            // Both revision sets start empty so that the cost and range getters can read them
            // without null checks.
            this.RevisionData = new RevisionData();
            this.OriginalRevisionData = new RevisionData();
            // New instances start enabled; deserialized ones take IsEnabled from the serialized
            // value.
            IsEnabled = true;
        }

        // カラム系プロパティ
        [DataMember()]
        public string Id { get; set; }

        [DataMember()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string CharacterBaseId { get; set; }

        [DataMember()]
        public string SkillId { get; set; }

        [DataMember()]
        public virtual int Level
        {
            get
            {
                return this.LevelField;
            }
            set
            {
                // Assigning the same level raises no notifications.
                if (this.LevelField != value)
                {
                    this.LevelField = value;
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Level"));
                    // CanLevelUp is raised as well because its result compares Level with the
                    // skill's MaxLevel.
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("CanLevelUp"));
                }
            }
        }

        [DataMember()]
        public String Effect { get; set; }

        [DataMember()]
        public String Customize
        {
            get
            {
                return _customize;
            }
            set
            {
                _customize = value;
                // Dropping the cached wrapper makes the next CustomizeData read start from a new
                // wrapper over the current string.
                _serializeCustomizeData = null;
            }
        }

        [XmlIgnoreAttribute()]
        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsTemp { get; set; }

        [DataMember()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsTempDelete { get; set; }

        [XmlIgnoreAttribute()]
        public bool IsTempByEffect { get; set; }

        [DataMember()]
        public String LocalSourceId { get; set; }

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BySource { get; set; }

        [IgnoreDataMember, Json.Bindable]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsLocal { get { return !String.IsNullOrEmpty(LocalSourceId); } }

        [IgnoreDataMember()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public virtual CharacterBase CharacterBase
        {
            get;
            set;
        }

        [DataMember()]
        public virtual Skill Skill { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Int32 SP
        {
            get
            {
                // Worked example: Skill.SP 10 with OriginalRevisionData.SP 3 gives OriginalSP 7;
                // RevisionData.SP 2 then gives 5, while RevisionData.SP 9 gives -2, which is
                // clamped to 0.
                var sp = this.OriginalSP - this.RevisionData.SP;
                return sp > 0 ? sp : 0;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int OriginalSP
        {
            get
            {
                if (this.Skill != null)
                {
                    // Without a Skill the original cost is 0; a revision larger than the base cost
                    // clamps to 0 instead of going negative.
                    var sp = this.Skill.SP - this.OriginalRevisionData.SP;
                    return sp > 0 ? sp : 0;
                }
                return 0;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int OriginalHP
        {
            get
            {
                if (this.Skill != null)
                {
                    // Same rule as OriginalSP: the base HP cost minus the effect-derived revision,
                    // with a floor of 0.
                    var HP = this.Skill.HP - this.OriginalRevisionData.HP;
                    return HP > 0 ? HP : 0;
                }
                return 0;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int HP
        {
            get
            {
                // The second reduction is applied to the already clamped original value, so the
                // result also has a floor of 0.
                var HP = this.OriginalHP - this.RevisionData.HP;
                return HP > 0 ? HP : 0;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int AP
        {
            get
            {
                // Same two-step reduction as SP and HP, starting from OriginalAP.
                var AP = this.OriginalAP - this.RevisionData.AP;
                return AP > 0 ? AP : 0;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int HitDice
        {
            get
            {
                // Unlike the costs, hit dice add both revision sets to the base with no clamp; for
                // example, 2 + 1 + (-1) gives 2.
                return this.Skill.HitDice + this.OriginalRevisionData.HitDice + this.RevisionData.HitDice;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Hit
        {
            get
            {
                // Hit is built the same way as HitDice: the base plus both revision sets, with no
                // floor.
                return this.Skill.Hit + this.OriginalRevisionData.Hit + this.RevisionData.Hit;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int OriginalAP
        {
            get
            {
                if (this.Skill != null)
                {
                    // Without a Skill the original AP cost is 0; otherwise it is the base AP minus
                    // the effect revision, with a floor of 0.
                    var AP = this.Skill.AP - this.OriginalRevisionData.AP;
                    return AP > 0 ? AP : 0;
                }
                return 0;
            }
        }

        public bool IsAvailable()
        {
            // The checks run in priority order: a pending temporary deletion overrides a temporary
            // addition, which overrides IsEnabled. For example, IsTemp and IsTempDelete both true
            // gives false.
            if (this.IsTempDelete)
            {
                // 一時削除対象の場合は利用不可能
                return false;
            }

            if (this.IsTemp)
            {
                // 一時的な追加の場合は常に利用可能
                return true;
            }
            return this.IsEnabled;
        }

        public override string ToString()
        {
            // Resolves to the public Name and so to ActualName: a customized name is shown, and an
            // entry with no Skill gives null.
            return ((QuestNotesCommon.Interface.IDetailData)this).Name;
        }

        public string ToIconExpression()
        {
            // Uses this entry's Id, not SkillId; an Id of "abc" gives "[icon:skill:abc]".
            return String.Format("[icon:skill:{0}]", this.Id);
        }
        
        #region Revision

        // 補正系
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public RevisionData RevisionData { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public RevisionData OriginalRevisionData { get; set; }

        #endregion

        #region IEffectableData

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<EffectData> EffectList
        {
            // Each read returns a newly built list from EffectListTotal, so callers that change it
            // do not alter the own effects or the skill's effects.
            get { return this.EffectListTotal; }
        }
        #endregion

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            // The data contract serializer does not run the constructor, and neither revision set
            // is a data member, so both are recreated here; without this, the cost and range
            // getters would read null.
            this.RevisionData = new RevisionData();
            this.OriginalRevisionData = new RevisionData();
        }

        #region IDetailData

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        string IDetailData.TextRight
        {
            get
            {
                // For example, level 3 is shown as "Level 3".
                return "Level " + this.Level;
            }
        }

        [Json.Bindable, IgnoreDataMember]
        public string ActualName
        {
            get
            {
                // Priority order: a non-empty customized name, then the Skill's name, then null.
                if (this.CustomizeData != null
                    && String.IsNullOrEmpty(this.CustomizeData.Name) == false)
                {
                    return this.CustomizeData.Name;
                }
                if (this.Skill != null)
                {
                    return this.Skill.Name;
                }
                return null;
            }
        }

        [IgnoreDataMember()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Name
        {
            get
            {
                return ActualName;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [IgnoreDataMember]
        string IDetailData.Content
        {
            get
            {
                if (this.Skill == null) return "";

                // The Skill builds the text from the own effects plus its own effects.
                var content = this.Skill.GetContent(this.EffectListTotal);
                if (this.CustomizeData != null)
                {
                    // Any customization object, even one whose fields are empty, prefixes a line
                    // that names the base skill in brackets.
                    content = String.Format("([{0}]のユニークスキル){1}{2}", this.Skill.Name, Environment.NewLine, content);
                }
                return content;
            }
        }

        [Json.Bindable]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [IgnoreDataMember]
        public string Description
        {
            get
            {
                // Without a customized description or a Skill, this returns an empty string, not
                // null.
                if (this.CustomizeData != null
                    && String.IsNullOrEmpty(this.CustomizeData.Description) == false)
                {
                    return this.CustomizeData.Description;
                }
                if (this.Skill == null) return "";
                return this.Skill.Description;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [IgnoreDataMember]
        string IDetailData.TypeText
        {
            get
            {
                if (this.Skill != null)
                {
                    // The type text is always taken from the Skill; customization has no effect on
                    // it.
                    return ((IDetailData)this.Skill).TypeText;
                }
                return null;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [IgnoreDataMember]
        string IDetailData.ImageUrl
        {
            get
            {
                // The image follows the same order: customized image, then the Skill's image, then
                // null.
                if (this.CustomizeData != null
                    && String.IsNullOrEmpty(this.CustomizeData.Image) == false)
                {
                    return this.CustomizeData.Image;
                }
                if (this.Skill != null)
                {
                    return this.Skill.Image;
                }
                return null;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [IgnoreDataMember]
        string IDetailData.IllustratorName
        {
            get
            {
                // A customized illustrator name replaces the Skill's Illustrator only when it is
                // non-empty.
                if (this.CustomizeData != null
                   && String.IsNullOrEmpty(this.CustomizeData.IllustratorName) == false)
                {
                    return this.CustomizeData.IllustratorName;
                }
                if (this.Skill != null)
                {
                    return this.Skill.Illustrator;
                }
                return null;
            }
        }

        [IgnoreDataMember()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [Json.Bindable]
        public Uri ThumbnailImageUri
        {
            get
            {
                // A customized icon is turned into a Uri by UriUtility.CreateOrDefault; otherwise
                // the Skill's own thumbnail is used.
                if ((this.CustomizeData != null) && (!String.IsNullOrEmpty(this.CustomizeData.Icon)))
                {
                    return UriUtility.CreateOrDefault(this.CustomizeData.Icon);
                }
                if (this.Skill != null)
                {
                    return this.Skill.ThumbnailImageUri;
                }
                return null;
            }
        }

        /// <summary>
        /// ヘルプボタン表示用
        /// </summary>
        public String GetHelpText()
        {
            // Unlike Content, the help text has no customization prefix, and it is null without a
            // Skill.
            if (this.Skill != null)
            {
                return this.Skill.GetContent(this.EffectListTotal);
            }
            return null;
        }
        #endregion

        #region Customize Utility
        /// <summary>
        /// Cached wrapper over the Customize string; null means it has not been built since
        /// Customize was last assigned.
        /// </summary>
        private SerializedProperty<CustomizeData> _serializeCustomizeData;
        private SerializedProperty<CustomizeData> SerializedCustomizeData
        {
            get
            {
                if (_serializeCustomizeData == null)
                {
                    // Built lazily with this object and a reader of Customize, so it always refers
                    // to the current property.
                    _serializeCustomizeData = new SerializedProperty<CustomizeData>(this, () => Customize);
                }
                return _serializeCustomizeData;
            }
        }
        [IgnoreDataMember()]
        [XmlIgnore]
        public CustomizeData CustomizeData
        {
            get
            {
                return SerializedCustomizeData.Get();
            }
        }

        [IgnoreDataMember()]
        [XmlIgnore]
        [Json.Bindable]
        public bool HasCustomizeData
        {
            get
            {
                // Checks the raw string, so no customization object is built; text made only of
                // whitespace still counts as present.
                return !String.IsNullOrEmpty(Customize);
            }
        }
        #endregion

        #region Effect

        private SerializedObservableListProperty<EffectData> _serializeEffectListOwn;
        private SerializedObservableListProperty<EffectData> SerializedEffectListOwn
        {
            get
            {
                if (_serializeEffectListOwn == null)
                {
                    // Created lazily over the Effect string; both the reads and the writes of
                    // EffectListOwn go through this wrapper.
                    _serializeEffectListOwn = new SerializedObservableListProperty<EffectData>(this, () => Effect);
                }
                return _serializeEffectListOwn;
            }
        }
        [IgnoreDataMember()]
        [XmlIgnore]
        public ObservableCollection<EffectData> EffectListOwn
        {
            get
            {
                return SerializedEffectListOwn.Get();
            }
            set
            {
                SerializedEffectListOwn.Set(value);
            }
        }

        [XmlIgnore()]
        [IgnoreDataMember()]
        public List<EffectData> EffectListTotal
        {
            get
            {
                // Own effects come first, then the Skill's; for example, 2 own effects and 3 skill
                // effects give a new list of 5.
                List<EffectData> effectList = new List<EffectData>();
                effectList.AddRange(this.EffectListOwn);
                if (this.Skill != null)
                {
                    effectList.AddRange(this.Skill.EffectList);
                }
                return effectList;
            }
        }

        [IgnoreDataMember()]
        [XmlIgnore]
        public string EffectText
        {
            get
            {
                if (this.CustomizeData != null
                    && string.IsNullOrEmpty(this.CustomizeData.EffectText) == false)
                {
                    return this.CustomizeData.EffectText;
                }
                // The fallback reads the Skill's text, so Skill must be set when there is no
                // customized effect text.
                return this.Skill.EffectText;
            }
        }
        #endregion

        #region IAction Members

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [IgnoreDataMember]
        public int Speed
        {
            get
            {
                return this.Skill.Speed;
            }
        }

        private bool CanInvoke()
        {
            // When CanInvokeEffect fails, the passive check is not reached and no passive message
            // is logged.
            if (!this.CanInvokeEffect())
            {
                return false;
            }

            // Passive skills are refused with a message in the log view.
            if (this.Skill.SkillTimingType == SkillTimingType.Passive)
            {
                // パッシブスキルは実行不可
                UserDataManager.MainView.LogView.AddMessage("パッシブスキルは実行できません。");
                return false;
            }

            return true;
        }

        public void Reset()
        {
            // Returns the entry to level 1 with no own effects; the Level setter raises
            // notifications only if the level was not already 1.
            this.Level = 1;
            this.Effect = null;
            this.EffectListOwn.Clear();
        }

        protected virtual ActionDataBase CreateAction(String characterId, bool isReaction)
        {
            // Both Invoke paths create their action through this virtual hook, so a subclass can
            // supply a different action; isReaction is passed through unchanged.
            return this.CreateActionData(@characterId, true, isReaction);
        }

        public void Invoke(String characterId, System.Action<ActionDataBase> selected = null, ActionData targetAction = null)
        {
            // Entry point for using the skill: availability first, then the path outside a scene,
            // then the scene paths chosen by timing type and the current tactics mode.
            if (this.CanInvoke() == false)
            {
                // 実行不可能な状況
                return;
            }

            // Outside an active scene, only plain actions run, through NormalAction.
            if (UserDataManager.IsActiveScene == false)
            {
                // シーン外でのアクション実行
                var actionData = this.CreateAction(@characterId, false);
                // The action is created before this check, even when the character turns out to
                // have the Action condition. Reactions are refused here, and NormalAction receives
                // true when the skill targets its user.
                if (DataContainerManager.CharacterContainer.Get(@characterId).HasCondition(ConditionType.Action))
                {
                    UserDataManager.MainView.LogView.AddMessage("操作中のキャラクターは行動できません。");
                }
                else if (this.Skill.SkillTimingType == SkillTimingType.Action)
                {
                    // 通常のアクション
                    var active = this.Skill.TargetSpecialType == TargetType.Own;
                    ((ActionData)actionData).NormalAction(active);
                }
                else
                {
                    // リアクションはシーン外で利用不可
                    UserDataManager.MainView.LogView.AddMessage("現在は利用できません。");
                }
                return;
            }

            var tacticsMode = UserDataManager.ActionManager.TacticsMode;
            // In a scene, an action skill runs only in Action tactics mode and only when its AP is
            // below Skill.NonActiveSkillAP; every other case goes to the reaction branch or to the
            // final refusal.
            if (this.Skill.SkillTimingType == SkillTimingType.Action && tacticsMode == TacticsMode.Action
                && this.Skill.AP < Skill.NonActiveSkillAP)
            {
                // 通常アクション利用
                var actionData = this.CreateAction(@characterId, false);
                if (selected != null)
                {
                    // The caller's callback runs when the action reports its target selection, and
                    // it receives the created action.
                    actionData.TargetSelected += (s, e) =>
                    {
                        selected(actionData);
                    };
                }
                // Self-targeting skills set the target to the acting character before Activate.
                if (this.Skill.TargetSpecialType == TargetType.Own)
                {
                    // ターゲットを強制的に自分に
                    actionData.TargetCharacterId = actionData.CharacterId;
                }
                actionData.Activate();
            }
            else if (this.Skill.SkillTimingType == SkillTimingType.Reaction && tacticsMode == TacticsMode.Reaction)
            {
                // リアクション利用
                if (targetAction == null)
                {
                    // A reaction needs an action to answer; without one, the user is told to pick
                    // one and nothing is created.
                    UserDataManager.MainView.LogView.AddMessage("リアクション対象のアクションを選択して下さい。");
                    return;
                }

                // A character's reaction to its own action is refused.
                if (targetAction.CharacterId == characterId)
                {
                    // 自分自身のアクションにリアクションできない
                    UserDataManager.MainView.LogView.AddMessage("自分自身のアクションにはリアクションできません。");
                    return;
                }

                // Created as a reaction and cast to ReactionData; ActionId ties it to the action
                // being answered.
                var actionData = this.CreateAction(@characterId, true) as ReactionData;
                if (selected != null)
                {
                    actionData.TargetSelected += (s, e) =>
                    {
                        selected(actionData);
                    };
                }
                actionData.ActionId = targetAction.Id;
                // Own targets the reacting character and ActionOwner targets the author of the
                // answered action; other types keep the target the action was created with.
                switch (this.Skill.TargetSpecialType)
                {
                    case TargetType.Own:
                        // ターゲットを強制的に自分に
                        actionData.TargetCharacterId = characterId;
                        break;

                    case TargetType.ActionOwner:
                        // ターゲットを強制的に対象アクション実行者に
                        actionData.TargetCharacterId = targetAction.CharacterId;
                        break;
                }
                actionData.Activate();
            }
            else
            {
                // Reached when timing and mode do not match, for example a reaction skill in
                // Action mode, or an action skill whose AP is not below the limit.
                UserDataManager.MainView.LogView.AddMessage("現在は利用できません。");
            }
        }

        #endregion

        #region Range

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int MinRange
        {
            get
            {
                // Only RevisionData adjusts the minimum range; OriginalRevisionData is not added
                // here.
                return this.RevisionData.MinRange + this.Skill.MinRange;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Range
        {
            get
            {
                // Adds both revision sets to the base; for example, Skill.Range 3 with revisions
                // of 1 and 1 gives 5.
                return this.RevisionData.Range + this.OriginalRevisionData.Range + this.Skill.Range;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsRangeFixed
        {
            get
            {
                // Self-targeting, including the Range -1 case of TargetSpecialType, always counts
                // as a fixed range.
                if (this.TargetSpecialType == TargetType.Own)
                {
                    // 自分を強制的に対象にする系
                    return true;
                }
                return this.Skill.IsRangeFixed;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public TargetType TargetSpecialType
        {
            get
            {
                // A base Range of -1 marks a self-only skill, whatever target type the skill
                // declares.
                if (this.Skill.Range == -1)
                {
                    // レンジに-1が指定されている場合は自分を強制選択
                    return TargetType.Own;
                }
                return this.Skill.TargetSpecialType;
            }
        }

        #endregion

        #region LevelUp

        [Json.Bindable]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CanLevelUp
        {
            get
            {
                if (!this.Skill.IsEnableUserLevelup)
                {
                    // レベルアップできない
                    return false;
                }
                // With user level-up allowed and MaxLevel 5, level 4 can still rise and level 5
                // cannot.
                return this.Level < this.Skill.MaxLevel;
            }
        }

        #endregion

        public void RefreshRevision(Character character)
        {
            // Both sets are replaced before effects are applied, so results from earlier calls do
            // not accumulate.
            this.RevisionData = new RevisionData();
            this.OriginalRevisionData = new RevisionData();
            // Only OriginalRevisionData receives the effect results, taken from own plus skill
            // effects; RevisionData is left empty.
            this.OriginalRevisionData.ApplyRevisionEffect(this.EffectList, character);
        }

        #region ICharacterItemIdHolder Members

        public string GetBaseId()
        {
            // Returns the Skill definition's Id, not this entry's Id.
            return this.Skill.Id;
        }

        #endregion

        #region ILevelUp Members

        public bool IsBeforeLastLevelUp()
        {
            // True exactly one level below the maximum, for example level 4 when MaxLevel is 5.
            return this.Level == this.Skill.MaxLevel - 1;
        }

        #endregion
    }
}
