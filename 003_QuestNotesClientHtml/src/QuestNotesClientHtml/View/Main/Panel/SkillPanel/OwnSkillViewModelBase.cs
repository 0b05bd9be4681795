/*
 * Base view model for lists of the character's skills filtered by timing. LoadBy records the
 * requested timing flags. It then refills Items with the available skills whose timing type
 * matches those flags, in the order given by CharacterUtility.OrderSkills. It also passes the same
 * filter to BindCollection on the character's skill list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestNotesClientHtml.Extend;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using System.Runtime.Serialization;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Enums;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.View.Main.Panel.SkillPanel
{
    public abstract class OwnSkillViewModelBase : SelectorViewModelBase<CharacterSkill>
    {
        /// <summary>
        /// Flags from the latest LoadBy call. IsMatchTiming tests against them.
        /// </summary>
        private SkillTimingFlag _currentTiming;

        private bool CanLevelUpField;

        [DataMember()]
        public bool CanLevelUp
        {
            get
            {
                return this.CanLevelUpField;
            }
            set
            {
                // Raises a change notification only when the value actually changes.
                if ((this.CanLevelUpField.Equals(value) == false))
                {
                    this.CanLevelUpField = value;
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("CanLevelUp"));
                }
            }
        }

        /// <summary>
        /// True when the skill's single timing type has its flag set. For example, the flags
        /// Action|Passive match Action and Passive skills but not Reaction skills.
        /// </summary>
        private bool IsMatchTiming(SkillTimingType type)
        {
            if ((((type == SkillTimingType.Action)
                        && this._currentTiming.HasFlag(SkillTimingFlag.Action)) 
                        || ((type == SkillTimingType.Reaction)
                        && this._currentTiming.HasFlag(SkillTimingFlag.Reaction)) 
                        || ((type == SkillTimingType.Passive)
                        && this._currentTiming.HasFlag(SkillTimingFlag.Passive))))
            {
                return true;
            }
            return false;
        }

        protected Task LoadBy(SkillTimingFlag type)
        {
            this._currentTiming = type;
            // Cleared first, so a reload replaces the list instead of adding to it.
            this.Items.Clear();
            this.BindCollection(UserDataManager.Character.SkillList.List, 
                    p => (this.IsMatchTiming(p.Skill.SkillTimingType) 
                        && p.IsAvailable()));
            // Fills the list in ordered sequence, using the same timing and availability test as
            // the filter above.
            foreach (var s in CharacterUtility.OrderSkills(UserDataManager.Character.SkillList.List))
            {
                if (this.IsMatchTiming(s.Skill.SkillTimingType) && (s.IsAvailable()))
                {
                    this.Items.Add(s);
                }
            }
            // The work is done synchronously, and null is returned instead of a task.
            return null;
        }
    }
}
