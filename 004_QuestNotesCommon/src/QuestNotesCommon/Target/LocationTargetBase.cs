/*
 * Shared base for targets whose result is a board square rather than characters. It marks them as
 * location targets, which through TargetBase also makes them single-selection unless a subclass
 * overrides that.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using System;
using System.Xml.Serialization;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Target
{
    public abstract class LocationTargetBase : TargetBase
    {
        /// <summary>
        /// Allowed in action and reaction timings for both players and AI, combined with the
        /// NotNest flag.
        /// </summary>
        public override EditableTimingType EditableTimingType { get { return EditableTimingType.Reaction | EditableTimingType.Action | EditableTimingType.AIAction | EditableTimingType.AIReaction | EditableTimingType.NotNest; } }

        public override bool IsLocationTarget
        {
            get
            {
                return true;
            }
        }
    }
}
