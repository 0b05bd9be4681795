/*
 * Skill list view model with three check-box toggles for Action, Reaction and Passive timing. Each
 * toggle that changes raises SkillTimingChanged. The owning view responds by calling Load, which
 * combines the toggles into flags through GetFlag and reloads through LoadBy. When no toggle is
 * on, all timings are shown.
 */
using System;
using System.Threading.Tasks;
using QuestNotesClientHtml.Extend;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Enums;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.Extend;
using System.ComponentModel;

namespace QuestNotesClientHtml.View.Main.Panel.SkillPanel
{
    using BindableAttribute = PhoneGapSharpCore.Json.BindableAttribute;

    public class SkillActionViewModel
         : OwnSkillViewModelBase
    {
        /// <summary>
        /// Raised after any one of the three toggles changes value. SkillView reloads the list when
        /// it fires.
        /// </summary>
        public event EventHandler SkillTimingChanged;

        protected virtual void OnSkillTimingChanged(EventArgs e)
        {
            var handler = this.SkillTimingChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private bool IsActionSelectedFiled;

        private bool IsReactionSelectedFiled;

        private bool IsPassiveSelectedFiled;

        [Bindable()]
        public bool IsActionSelected
        {
            get
            {
                return this.IsActionSelectedFiled;
            }
            set
            {
                // Notifies the binding and then the timing listeners, only when the value changes.
                // Setting the same value raises nothing.
                if ((this.IsActionSelectedFiled != value))
                {
                    this.IsActionSelectedFiled = value;
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("IsActionSelected"));
                    this.OnSkillTimingChanged(new EventArgs());
                }
            }
        }

        [Bindable()]
        public bool IsReactionSelected
        {
            get
            {
                return this.IsReactionSelectedFiled;
            }
            set
            {
                if ((this.IsReactionSelectedFiled != value))
                {
                    this.IsReactionSelectedFiled = value;
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("IsReactionSelected"));
                    this.OnSkillTimingChanged(new EventArgs());
                }
            }
        }

        [Bindable()]
        public bool IsPassiveSelected
        {
            get
            {
                return this.IsPassiveSelectedFiled;
            }
            set
            {
                if ((this.IsPassiveSelectedFiled != value))
                {
                    this.IsPassiveSelectedFiled = value;
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("IsPassiveSelected"));
                    this.OnSkillTimingChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// The fields already start false, so these assignments change nothing and raise no events.
        /// </summary>
        public SkillActionViewModel()
        {
            this.IsActionSelected = false;
            this.IsReactionSelected = false;
            this.IsPassiveSelected = false;
        }

        /// <summary>
        /// Combines the toggles into flags. For example, only Reaction checked gives Reaction, and
        /// Action plus Passive gives Action|Passive.
        /// </summary>
        private SkillTimingFlag GetFlag()
        {
            var flag = SkillTimingFlag.None;
            if (this.IsActionSelected)
            {
                flag |= SkillTimingFlag.Action;
            }
            if (this.IsReactionSelected)
            {
                flag |= SkillTimingFlag.Reaction;
            }
            if (this.IsPassiveSelected)
            {
                flag |= SkillTimingFlag.Passive;
            }
            // No toggle checked means no filter, so all three timings are shown.
            if (flag == SkillTimingFlag.None)
            {
                flag = SkillTimingFlag.Passive | (SkillTimingFlag.Action | SkillTimingFlag.Reaction);
            }
            return flag;
        }

        /// <summary>
        /// Reloads using the current toggles.
        /// </summary>
        public override Task Load()
        {
            return this.LoadBy(this.GetFlag());
        }
    }
}
