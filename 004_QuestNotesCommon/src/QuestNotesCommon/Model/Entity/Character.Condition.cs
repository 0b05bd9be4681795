/*
 * Manages a character's condition list. At most one condition of each type is kept: adding a type
 * replaces it, and deleting a type removes every match. Each change raises a property change for
 * Condition. The count variants also call RefreshRevision, so derived revision data follows the
 * counters, and period-bound conditions can be cleared in one pass.
 */
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility.DefaultFactory;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// キャラクターの状態異常
    /// </summary>
    public partial class Character
    {
        /// <summary>
        /// 状態異常の効果による制限（行動不可など）を受けているかどうか
        /// </summary>
        public bool HasCondition(ConditionType type)
        {
            var revision = RevisionData;
            // With no revision data, no restriction applies.
            return revision != null && revision.ConditionTypes.Contains(type);
        }

        /// <summary>
        /// 気絶（または昏睡）しているかどうか
        /// </summary>
        public bool IsKnockedOut()
        {
            // Either the knockout or the coma type counts as knocked out.
            return Condition.Any(p => p.Type == DefaultConditionFactory.ConditionTypeKnockout
                || p.Type == DefaultConditionFactory.ConditionTypeComa);
        }

        /// <summary>
        /// スキルの使用を禁止されているかどうか
        /// </summary>
        /// <param name="skillId">スキルID</param>
        public bool IsForbittenUseSkill(string skillId)
        {
            // Skill bans are stored as conditions whose type is the ban prefix followed by the
            // skill id.
            var type = DefaultConditionFactory.SkillForbitPrefix + skillId;
            return Condition.Any(p => p.Type == type);
        }

        /// <summary>
        /// 状態異常を追加する（同じ種類の状態異常は置き換える）
        /// </summary>
        public void AddCondition(Entity.Condition condition)
        {
            // A null condition is ignored without raising a change.
            if (condition == null)
            {
                return;
            }
            // ToList snapshots the matches so the list is not modified while it is being
            // enumerated.
            foreach (var same in Condition.Where(p => p.Type == condition.Type).ToList())
            {
                Condition.Remove(same);
            }
            // The added condition is linked back to this character before it joins the list.
            condition.CharacterId = Id;
            condition.Character = this;
            Condition.Add(condition);
            RaisePropertyChanged(Capitalize.With(nameof(Condition)));
        }

        /// <summary>
        /// 状態異常を解除する
        /// </summary>
        /// <param name="type">状態異常の種類</param>
        /// <returns>解除した状態異常（なければnull）</returns>
        public Entity.Condition DeleteCondition(string type)
        {
            // Only the first match is returned, but every condition of that type is removed; with
            // no match, nothing changes and no event is raised.
            var condition = Condition.Where(p => p.Type == type).FirstOrDefault();
            if (condition == null)
            {
                return null;
            }
            foreach (var same in Condition.Where(p => p.Type == type).ToList())
            {
                Condition.Remove(same);
            }
            RaisePropertyChanged(Capitalize.With(nameof(Condition)));
            return condition;
        }

        /// <summary>
        /// カウンター（個数付きの状態異常）を新しい個数で設定し、補正を更新する
        /// </summary>
        public void AddCountCondition(Entity.Condition condition)
        {
            AddCondition(condition);
            // Revision is recomputed so values derived from the counter reflect the new count.
            RefreshRevision();
        }

        /// <summary>
        /// カウンターを取り除き、補正を更新する
        /// </summary>
        /// <param name="type">カウンターの種類</param>
        public void DeleteCountCondition(string type)
        {
            // Revision is recomputed only when a counter was actually removed.
            if (DeleteCondition(type) != null)
            {
                RefreshRevision();
            }
        }

        /// <summary>
        /// 期間付きの状態異常（ラウンド数・解除条件・有効期限を持つもの）を解除する
        /// シーンの終了時・ボードの移動時に呼ばれる
        /// </summary>
        public void ClearPeriodConditon()
        {
            // A condition is period-bound if it has an expiration, a round count, a trigger or an
            // action detect set.
            var periods = Condition.Where(p => p.Expiration.HasValue
                || p.ConditionPeriod.Round.HasValue
                || p.ConditionPeriod.Trigger != null
                || p.ConditionPeriod.ActionDetect != null).ToList();
            if (!periods.Any())
            {
                // No event is raised when nothing was removed.
                return;
            }
            foreach (var condition in periods)
            {
                Condition.Remove(condition);
            }
            RaisePropertyChanged(Capitalize.With(nameof(Condition)));
        }
    }
}
