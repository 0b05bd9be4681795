/*
 * Sets the target to a fixed square whose X and Y come from VariableProperty values, resolved
 * through the event invoker. Any candidate characters are discarded, so the result is a location
 * only.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using System.Xml.Serialization;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Target
{
    [Header("位置")]
    [Description("指定した位置を対象に絞ります。")]
    public class LocationTarget : LocationTargetBase
    {
        public LocationTarget()
        {
            // Both coordinates default to square (0,0) through the int conversion of
            // VariableProperty.
            LocationX = 0;
            LocationY = 0;
        }
        [Required]
        [Header("X")]
        [Description("X座標を設定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<int> LocationX { get; set; }

        [Header("Y")]
        [Description("Y座標を設定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        [Required]
        public VariableProperty<int> LocationY { get; set; }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            // Clearing first means later steps see no characters, only the location.
            targetResult.TargetCharacterIds.Clear();
            var y = LocationY.GetActualValue(context.Invoker);
            var x = LocationX.GetActualValue(context.Invoker);
            targetResult.TargetLocation = new Location(x, y);
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            // Formats the properties themselves rather than their evaluated values, so the text
            // depends on VariableProperty's ToString.
            return string.Format("位置 {0},{1}", LocationX, LocationY);
        }
    }
}
