/*
 * Computes a character's live status from its base character. RefreshRevision clones the base
 * revision data and then layers on, in order, basic-status bonuses, level sync, passive effects
 * and overweight penalties, before publishing the result through RevisionData. The passive effects
 * come from equipment, available passive skills and conditions. Current HP, SP, AP and Will are
 * not stored; each is derived on read as a revision maximum minus a stored damage amount, so
 * setters that change damage or the revision also raise change notices for those derived values.
 * Equip and SkillList are cached and rebuilt when their source objects change. A reentrancy flag
 * shared by the lazy getter and RefreshRevision prevents a second refresh from starting while one
 * is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// キャラクターのステータス（HP/SP/AP/Will、補正、基礎ステータス）
    /// </summary>
    public partial class Character
    {
        #region 補正

        /// <summary>
        /// Cached result of RefreshRevision; null means not built yet, which lets the getter build
        /// it lazily on the next read.
        /// </summary>
        private RevisionData _revisionData;
        /// <summary>
        /// True only while RefreshRevision runs. Code that reads RevisionData mid-refresh gets the
        /// partly built data instead of triggering a nested refresh.
        /// </summary>
        private bool _isRefreshingRevision;

        /// <summary>
        /// 現在の補正データ（基礎の補正に、レベルシンク、装備・パッシブスキル・状態異常の効果、重量を加えたもの）
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public RevisionData RevisionData
        {
            get
            {
                // Builds lazily only when a base character exists; with no base it stays null and
                // GetMaxRevision yields zero maxima.
                if (_revisionData == null && !_isRefreshingRevision && CharacterBase != null)
                {
                    RefreshRevision();
                }
                return _revisionData;
            }
            set
            {
                // Assigning null clears the cache, so the next read rebuilds it when a base
                // character exists.
                _revisionData = value;
                if (value != null)
                {
                    value.Character = this;
                }
                // Raised even when the same instance is assigned again, which RefreshRevision
                // relies on when it assigns _revisionData back to itself.
                RaiseRevisionChanged();
            }
        }

        /// <summary>
        /// All the derived current values read maxima from the revision, so each needs a notice
        /// whenever the revision changes.
        /// </summary>
        private void RaiseRevisionChanged()
        {
            RaisePropertyChanged(Capitalize.With(nameof(RevisionData)));
            RaisePropertyChanged(Capitalize.With(nameof(CurrentHP)));
            RaisePropertyChanged(Capitalize.With(nameof(CurrentSP)));
            RaisePropertyChanged(Capitalize.With(nameof(CurrentAP)));
            RaisePropertyChanged(Capitalize.With(nameof(CurrentWill)));
            RaisePropertyChanged(Capitalize.With(nameof(RemainWill)));
        }

        /// <summary>
        /// 補正データを作り直す
        /// </summary>
        public void RefreshRevision()
        {
            // Returning while the flag is set stops recursion when a step below calls back into
            // this method or reads RevisionData.
            if (CharacterBase == null || _isRefreshingRevision)
            {
                return;
            }

            _isRefreshingRevision = true;
            try
            {
                // Every refresh starts over from the base character's revision data and re-applies
                // all adjustments below, so nothing from the previous refresh carries over through
                // this path.
                var revision = CharacterBase.RevisionData.Clone();
                revision.Character = this;
                // 以降の補正計算（能力値ボーナス）は作成中の補正データを参照する
                _revisionData = revision;
                revision.ApplyBasicStatusBonus(this);

                // レベルシンク
                new LevelRevision().ApplyRevision(this, revision);

                // 装備・パッシブスキル・状態異常の常時効果
                var effects = GetPassiveEffects().ToList();
                // The list is materialized once with ToList so ApplySupportEffect and
                // ApplyRevisionEffect both work on the same effect instances, support handling
                // first.
                EffectUtility.ApplySupportEffect(effects, this);
                revision.ApplyRevisionEffect(effects, this);

                // 重量超過
                foreach (var effect in Weight.GetHandWeightEffect().Concat(Weight.GetBodyWeightEffect()))
                {
                    // Each overweight effect names a status and an integer amount that is added to
                    // the same-named revision property.
                    AddRevisionValue(revision, effect.DependencyStatus, effect.ValueInt);
                }
            }
            finally
            {
                // Cleared in finally so an exception mid-refresh does not leave the flag set,
                // which would block every later refresh and lazy build.
                _isRefreshingRevision = false;
            }

            // Going through the property back-links the finished data and raises the change
            // notices once, after every adjustment is in place.
            RevisionData = _revisionData;
        }

        /// <summary>
        /// Adds value to the revision property whose name equals the status name; for example, a
        /// property holding 3 with value -2 becomes 1. A status with no such int property is
        /// silently ignored.
        /// </summary>
        private static void AddRevisionValue(RevisionData revisionData, Statuses status, int value)
        {
            var current = ReflectionUtility.GetPropertyValue(revisionData, status.ToString());
            if (current is int)
            {
                ReflectionUtility.SetPropertyValue(revisionData, status.ToString(), (int)current + value);
            }
        }

        /// <summary>
        /// 常時効果（装備品の装備効果、使用可能なパッシブスキル、状態異常の効果と解除条件）を取得する
        /// 取得したデータは複製であり、変更しても元のデータに影響しない
        /// </summary>
        public IEnumerable<EffectData> GetPassiveEffects()
        {
            // Equipment and skill effects require a base character, but condition effects below
            // are collected even without one.
            var effects = new List<EffectData>();
            if (CharacterBase != null)
            {
                foreach (var item in Equip.GetEquippedItems())
                {
                    effects.AddRange(item.EffectListEquipTotal);
                }
                // Only non-null entries whose skill is set, currently available and of passive
                // timing contribute their effects.
                foreach (var skill in SkillList.List.Where(p => p != null && p.Skill != null && p.IsAvailable()
                    && p.Skill.SkillTimingType == SkillTimingType.Passive))
                {
                    effects.AddRange(skill.EffectListTotal);
                }
            }
            // Iterates a snapshot of the conditions; each adds its own effects plus the passive
            // clear-condition effects it returns for this character's Id.
            foreach (var condition in Condition.ToList())
            {
                effects.AddRange(condition.EffectList);
                effects.AddRange(condition.GetPassiveClearEffect(Id));
            }
            // Null entries from any source are dropped before the list is cloned.
            return effects.Where(p => p != null).CloneList();
        }

        #endregion

        #region 装備・スキル・重量

        private Equipment _equip;
        /// <summary>
        /// Remembers which base character _equip was built for, so replacing CharacterBase makes
        /// the next read build a new Equipment.
        /// </summary>
        private CharacterBase _equipSource;
        /// <summary>
        /// 装備
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public Equipment Equip
        {
            get
            {
                // Also rebuilds when the base becomes null, leaving _equip null in that case.
                if (_equip == null || _equipSource != CharacterBase)
                {
                    _equipSource = CharacterBase;
                    _equip = CharacterBase == null ? null : new Equipment(this);
                }
                return _equip;
            }
        }

        private SkillList _skillList;
        private object _skillListSource;
        /// <summary>
        /// The list reflects both the base character's skills and quest temp skills, so a change to
        /// either source object invalidates the cache.
        /// </summary>
        private TempData _skillListTempData;
        /// <summary>
        /// 所持スキル（クエスト中の一時スキルを反映したもの）
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public SkillList SkillList
        {
            get
            {
                if (CharacterBase == null)
                {
                    return null;
                }
                // A missing TempData is replaced before the list is built, so reading SkillList
                // can assign TempData as a side effect.
                if (TempData == null)
                {
                    TempData = new TempData();
                }
                // Compared by reference: a new CharacterSkill or TempData instance triggers a
                // rebuild, while changes inside the same instances do not.
                if (_skillList == null || _skillListSource != CharacterBase.CharacterSkill || _skillListTempData != TempData)
                {
                    _skillListSource = CharacterBase.CharacterSkill;
                    _skillListTempData = TempData;
                    _skillList = new SkillList(this);
                }
                return _skillList;
            }
        }

        private Model.Character.Weight _weight;
        /// <summary>
        /// 重量
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public Model.Character.Weight Weight
        {
            get
            {
                // Created on first read and then reused for the lifetime of this character.
                if (_weight == null)
                {
                    _weight = new Model.Character.Weight(this);
                }
                return _weight;
            }
        }

        /// <summary>
        /// スキルのレベルを取得する（持っていない場合は0）
        /// </summary>
        /// <param name="skillId">スキルIDまたはキャラクタースキルID</param>
        public int GetSkillLevel(string skillId)
        {
            // Returns 0 for an empty id or when there is no base character, since SkillList is
            // null in that case.
            if (string.IsNullOrEmpty(skillId) || SkillList == null)
            {
                return 0;
            }
            // Matches either the character-skill Id or the underlying skill Id. Only available
            // skills count, and the first match wins if several share the id.
            var skill = SkillList.List
                .Where(p => p != null && p.IsAvailable())
                .Where(p => p.Id == skillId || (p.Skill != null && p.Skill.Id == skillId))
                .FirstOrDefault();
            return skill == null ? 0 : skill.Level;
        }

        #endregion

        #region HP/SP/AP/Will

        /// <summary>
        /// Damage fields hold how much has been lost rather than what remains, so current values
        /// follow changes to the maxima automatically.
        /// </summary>
        private int DamageHPField;
        /// <summary>
        /// [DB]HPの減少値
        /// </summary>
        [DataMember]
        public int DamageHP
        {
            get { return DamageHPField; }
            set
            {
                // The equality check means writing an unchanged value raises no notices.
                if (DamageHPField != value)
                {
                    DamageHPField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(DamageHP)));
                    RaisePropertyChanged(Capitalize.With(nameof(CurrentHP)));
                }
            }
        }

        private int DamageSPField;
        /// <summary>
        /// [DB]SPの減少値
        /// </summary>
        [DataMember]
        public int DamageSP
        {
            get { return DamageSPField; }
            set
            {
                if (DamageSPField != value)
                {
                    DamageSPField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(DamageSP)));
                    RaisePropertyChanged(Capitalize.With(nameof(CurrentSP)));
                }
            }
        }

        private int DamageAPField;
        /// <summary>
        /// [DB]APの減少値（ラウンド中に消費したAP）
        /// </summary>
        [DataMember]
        public int DamageAP
        {
            get { return DamageAPField; }
            set
            {
                if (DamageAPField != value)
                {
                    DamageAPField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(DamageAP)));
                    RaisePropertyChanged(Capitalize.With(nameof(CurrentAP)));
                }
            }
        }

        /// <summary>
        /// Will damage lowers the Will ceiling itself, which in turn lowers RemainWill.
        /// </summary>
        private int DamageWillField;
        /// <summary>
        /// [DB]Willの減少値（最大Willの減少）
        /// </summary>
        [DataMember]
        public int DamageWill
        {
            get { return DamageWillField; }
            set
            {
                if (DamageWillField != value)
                {
                    DamageWillField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(DamageWill)));
                    RaisePropertyChanged(Capitalize.With(nameof(CurrentWill)));
                    RaisePropertyChanged(Capitalize.With(nameof(RemainWill)));
                }
            }
        }

        /// <summary>
        /// Consumption is tracked separately from damage, so RemainWill is ceiling minus use while
        /// DamageWill shrinks the ceiling.
        /// </summary>
        private int UsedWillField;
        /// <summary>
        /// [DB]消費したWill
        /// </summary>
        [DataMember]
        public int UsedWill
        {
            get { return UsedWillField; }
            set
            {
                if (UsedWillField != value)
                {
                    UsedWillField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(UsedWill)));
                    RaisePropertyChanged(Capitalize.With(nameof(RemainWill)));
                }
            }
        }

        private int InitiativeField;
        /// <summary>
        /// [DB]行動順の補正値
        /// </summary>
        [DataMember]
        public int Initiative
        {
            get { return InitiativeField; }
            set
            {
                if (InitiativeField != value)
                {
                    InitiativeField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(Initiative)));
                }
            }
        }

        /// <summary>
        /// Prefers the live revision (reading it may build it) and falls back to the base
        /// character's revision while the live one is still null.
        /// </summary>
        private RevisionData GetMaxRevision()
        {
            var revision = RevisionData;
            if (revision == null && CharacterBase != null)
            {
                revision = CharacterBase.RevisionData;
            }
            return revision;
        }

        /// <summary>
        /// 現在のHP（最大HP - HPの減少値）
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public int CurrentHP
        {
            get
            {
                var revision = GetMaxRevision();
                // Example: revision HP 30 with DamageHP 12 gives 18.
                return (revision == null ? 0 : revision.HP) - DamageHP;
            }
            set { }
        }

        /// <summary>
        /// 現在のSP（最大SP - SPの減少値）
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public int CurrentSP
        {
            get
            {
                var revision = GetMaxRevision();
                return (revision == null ? 0 : revision.SP) - DamageSP;
            }
            set { }
        }

        /// <summary>
        /// 現在のAP（最大AP - 消費したAP）
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public int CurrentAP
        {
            get
            {
                var revision = GetMaxRevision();
                return (revision == null ? 0 : revision.AP) - DamageAP;
            }
            set { }
        }

        /// <summary>
        /// 現在の最大Will（最大Will - Willの減少値）
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public int CurrentWill
        {
            get
            {
                var revision = GetMaxRevision();
                // Example: revision Will 10 with DamageWill 3 gives a ceiling of 7.
                return (revision == null ? 0 : revision.Will) - DamageWill;
            }
            set { }
        }

        /// <summary>
        /// 利用可能なWill（現在の最大Will - 消費したWill）
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public int RemainWill
        {
            // Clamped at zero: CurrentWill 5 and UsedWill 7 give 0 rather than -2.
            get { return Math.Max(0, CurrentWill - UsedWill); }
            set { }
        }

        /// <summary>
        /// 全回復する（減少値と消費Willを戻し、状態異常を解除する）
        /// </summary>
        public void RefreshStatus()
        {
            // Each setter raises its notices only if the value actually changes, so a full
            // recovery on an unharmed character raises none.
            DamageHP = 0;
            DamageSP = 0;
            DamageAP = 0;
            DamageWill = 0;
            UsedWill = 0;
            // Clears the collection in place, so the notice for the Condition property is raised
            // here; the property setter is not involved.
            if (Condition.Any())
            {
                Condition.Clear();
                RaisePropertyChanged(Capitalize.With(nameof(Condition)));
            }
        }

        /// <summary>
        /// ラウンドごとの状態（消費AP、行動順、行動の設定）を戻す
        /// </summary>
        public void RefreshRoundStatus()
        {
            // Resets only round-scoped values; HP, SP, Will and conditions are left unchanged.
            DamageAP = 0;
            Initiative = 0;
            IsSetAction = false;
            IsSetReaction = false;
            CurrentAction = null;
            CurrentReaction = null;
        }

        #endregion

        #region ステータス値

        /// <summary>
        /// ステータスの値を取得する
        /// 基礎ステータスは基礎キャラクターの値、それ以外は現在値・補正データの値
        /// </summary>
        public int GetStatusValue(Statuses status)
        {
            // Lookup order: basic statuses come from the base character, Level uses the sync-aware
            // level, then a same-named int property on this character, then on the revision. The
            // base character's value is used last.
            if (CharacterBase == null || status == Statuses.None)
            {
                return 0;
            }
            if (status.IsBasicStatus())
            {
                return CharacterBase.GetStatusValue(status);
            }
            if (status == Statuses.Level)
            {
                return GetActualLevel();
            }
            // Uses reflection on the runtime type, so any status whose name matches a public int
            // property of Character returns that property's value.
            var own = GetType().GetProperty(status.ToString());
            if (own != null && own.PropertyType == typeof(int))
            {
                return (int)own.GetValue(this);
            }
            var revision = RevisionData;
            if (revision != null)
            {
                var value = ReflectionUtility.GetPropertyValue(revision, status.ToString());
                if (value is int)
                {
                    return (int)value;
                }
            }
            return CharacterBase.GetStatusValue(status);
        }

        /// <summary>
        /// ステータスの判定に加えるボーナス値を取得する
        /// 基礎ステータスは補正後の値から (値 - 10) / 2 （切り捨て）、それ以外は補正データの値
        /// </summary>
        public int GetStatusBonusValue(Statuses status)
        {
            if (CharacterBase == null || status == Statuses.None)
            {
                return 0;
            }
            if (status.IsBasicStatus())
            {
                var value = CharacterBase.GetStatusValue(status) + GetBasicStatusRevision(status);
                // Example: base 13 plus revision 2 gives 15, and (15-10)/2 = 2.5 floors to 2. A
                // total of 7 gives -1.5, which floors to -2, where integer division would give -1.
                return (int)Math.Floor((value - 10) / 2.0);
            }
            // Non-basic statuses have no bonus formula; their plain status value is the bonus.
            return GetStatusValue(status);
        }

        /// <summary>
        /// Revision data holds the adjustment for a basic status under the status's own name; a
        /// missing or non-int property yields 0.
        /// </summary>
        private int GetBasicStatusRevision(Statuses status)
        {
            var revision = RevisionData;
            if (revision == null)
            {
                return 0;
            }
            var value = ReflectionUtility.GetPropertyValue(revision, status.ToString());
            return value is int ? (int)value : 0;
        }

        /// <summary>
        /// ステータスの判定に加えるダイス数を取得する（ダイスを持つステータスのみ）
        /// </summary>
        public int GetStatusDice(Statuses status)
        {
            if (!status.HasDiceValue())
            {
                return 0;
            }
            var revision = RevisionData;
            if (revision == null)
            {
                return 0;
            }
            // The dice count is read from the revision property named after the status with "Dice"
            // appended.
            var value = ReflectionUtility.GetPropertyValue(revision, status + "Dice");
            return value is int ? (int)value : 0;
        }

        /// <summary>
        /// 基礎ステータスを1上げる（下げる）
        /// </summary>
        public void ChangeStatus(Statuses status, bool isUp)
        {
            if (CharacterBase == null)
            {
                return;
            }
            CharacterBase.ChangeStatusValue(status, isUp);
            // Refreshes after changing the base so bonuses derived from the new status value are
            // recomputed.
            RefreshRevision();
        }

        /// <summary>
        /// 複数の基礎ステータスをそれぞれ1上げる（下げる）
        /// </summary>
        public void ChangeStatuses(IEnumerable<Statuses> statuses, bool isUp)
        {
            if (CharacterBase == null || statuses == null)
            {
                return;
            }
            // Applies all changes first and refreshes once afterwards, rather than once per
            // status.
            foreach (var status in statuses.ToList())
            {
                CharacterBase.ChangeStatusValue(status, isUp);
            }
            RefreshRevision();
        }

        /// <summary>
        /// Not serialized; Initialize assigns a fresh instance both on construction and before
        /// deserialization.
        /// </summary>
        private TemporaryStatusChangeData TemporaryStatusChangeDataField;
        /// <summary>
        /// 確定前のステータス成長
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public TemporaryStatusChangeData TemporaryStatusChangeData
        {
            get { return TemporaryStatusChangeDataField; }
            set
            {
                if (TemporaryStatusChangeDataField != value)
                {
                    TemporaryStatusChangeDataField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(TemporaryStatusChangeData)));
                }
            }
        }

        #endregion
    }
}
