/*
 * Filters or sorts candidate characters by their distance from the actor. In Range mode, each
 * distance from GetRange is compared with Range plus the inherited Revision using the chosen
 * ComparisonOperator. In the other modes candidates are only reordered, nearest or farthest first.
 * GetRange uses either Location.GetDistance or the length of the LocationSelector shortest path.
 * GetTargetRange turns the operator and Range into a TargetRange.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Target;
using TargetRange = QuestNotesCommon.Model.Target.Range;

namespace QuestNotesCommon.Target
{
    [Description("位置からの距離で対象を絞ります。")]
    [Header("距離")]
    public class RangeTarget : TargetBase
    {
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("判定する距離を設定します。")]
        [Header("レンジ")]
        public VariableProperty<int> Range { get; set; }

        [Description("判定方法を選択します。")]
        [Header("判定方法")]
        public ComparisonOperator Type { get; set; }

        [Header("距離タイプ")]
        [Description("距離の指定方法を設定します。")]
        public SpecialRangeType SpecialRangeType { get; set; } 

        [Description("道のりによる判定方法を行うかどうか設定します。")]
        [Header("道のり")]
        public bool ByPath { get; set; }

        public RangeTarget()
        {
            // Defaults to Nearest, so a fresh instance sorts instead of filtering, and Range and
            // Type go unused until the mode is switched.
            Range = 0;
            Type = ComparisonOperator.Equal;
            SpecialRangeType = SpecialRangeType.Nearest;
        }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            if (SpecialRangeType == SpecialRangeType.Range)
            {
                // Revision comes from ApplyRevision: Range 3 with Revision 1 makes the threshold
                // 4.
                var range = Range.GetActualValue(context.Invoker) + Revision;
                var targetList = new List<Character>();
                foreach (var item in targetResult.TargetCharacterIds.Select(p => DataContainerManager.CharacterContainer.Get(p)).WithoutNull())
                {
                    int length = GetRange(context.Actor, item);
                    // Kept candidates stay in their original order; only the threshold comparison
                    // decides membership.
                    if (ComparisonOperatorExtend.IsMatch(Type, length, range))
                    {
                        targetList.Add(item);
                    }
                }
                targetResult.TargetCharacterIds = targetList.Select(p => p.Id).ToList();
            }
            else
            {
                // Only order changes here. OrderBy and OrderByDescending are stable, so equal
                // distances keep candidate order.
                var characters = targetResult.TargetCharacterIds.Select(p => DataContainerManager.CharacterContainer.Get(p)).WithoutNull();
                if(SpecialRangeType == SpecialRangeType.Farthest)
                {
                    targetResult.TargetCharacterIds = characters.OrderByDescending(p => GetRange(context.Actor, p)).Select(p => p.Id).ToList();
                }
                else
                {
                    // Any mode other than Range and Farthest sorts ascending.
                    targetResult.TargetCharacterIds = characters.OrderBy(p => GetRange(context.Actor, p)).Select(p => p.Id).ToList();
                }
            }
        }

        /// <summary>
        /// A new LocationSelector is created on each call. With ByPath, the distance is the number
        /// of entries in the shortest path from the actor.
        /// </summary>
        private int GetRange(Character actor, Character item)
        {
            var selector = new LocationSelector(null);
            if (!ByPath)
            {
                return actor.Location.GetDistance(item.Location);
            }
            else
            {
                return selector.GetShortestPath(actor, item.Location, false).Count;
            }
        }

        /// <summary>
        /// Ignores Revision and evaluates Range without an invoker. Equal gives (r, r), LessOrEqual
        /// gives (r, 0) and Less gives (r - 1, 0), so Range 3 with Less yields (2, 0).
        /// </summary>
        public TargetRange GetTargetRange()
        {
            if (Type == ComparisonOperator.Equal)
            {
                return new TargetRange(Range.GetActualValue(),Range.GetActualValue());
            }
            else if (Type == ComparisonOperator.LessOrEqual)
            {
                return new TargetRange(Range.GetActualValue(),0);
            }
            else if (Type == ComparisonOperator.Less)
            {
                return new TargetRange(Range.GetActualValue()-1,0);
            }

            // Any other operator has no TargetRange and returns null, so callers must handle null.
            return null;
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            var by = ByPath ? "道のりで" : "";
            // The Range text shows Range plus Revision, matching the threshold used when
            // filtering.
            if (SpecialRangeType == SpecialRangeType.Range)
            {
                var typeText = Type.GetText("text");
                return string.Format("{2}距離が{1}{0}", typeText, Range.GetActualValue() + Revision,by);
            }
            else if(SpecialRangeType == SpecialRangeType.Nearest)
            {
                return string.Format("{0}最も近い", by);
            }
            else
            {
                return string.Format("{0}最も遠い", by);
            }
        }
    }
}
