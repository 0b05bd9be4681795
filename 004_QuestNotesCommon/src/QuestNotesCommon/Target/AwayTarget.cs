/*
 * Picks a board square that lies Range steps away from a reference point, so a character-targeting
 * step produces a location result. SetTargetCharacter takes the reference from the current
 * TargetLocation or, failing that, from the nearest candidate character. GetTargetLocation then
 * walks from context.Location one square at a time. Each step is chosen by GetLocation and checked
 * by GetRandomLocation through LocationSelector.CanMove. Ties on an axis are broken with
 * UserDataManager.Random, so results can differ between runs.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Target
{
    [Description("判定中の対象と離れた地点を対象に指定します。")]
    [Header("離れた地点")]
    public class AwayTarget : LocationTargetBase
    {
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("距離を設定します。")]
        [Header("レンジ")]
        public VariableProperty<int> Range { get; set; }
        public AwayTarget()
        {
            Range = 1;
        }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            Location? location = targetResult.TargetLocation;

            if (location == null)
            {
                // Ties on distance keep candidate order, so the first of several equally near
                // characters becomes the reference.
                var chara = GetNearestCharacters(targetResult, context.Actor).FirstOrDefault();
                if (chara == null)
                {
                    // With no reference point the location is cleared and the candidate ids are
                    // left untouched.
                    targetResult.TargetLocation = null;
                    return;
                }
                else
                {
                    location = chara.Location;
                }
            }

            var rangeInt = Range.GetActualValue(context.Invoker);
            // Zero or negative ranges are treated as one step, so the walk loop runs at least
            // once.
            if (rangeInt <= 0)
            {
                rangeInt = 1;
            }
            // The walk starts from context.Location rather than from the actor's own square, and
            // the candidate ids are replaced by an empty list.
            var targetLocation = GetTargetLocation(context.Actor, context.Location, rangeInt, location.Value);
            targetResult.TargetCharacterIds = new List<string>();
            targetResult.TargetLocation = targetLocation;
        }

        /// <summary>
        /// Returns the first shifted square, in the order of values, that CanMove accepts for the
        /// actor. When none is accepted, the square is returned unmoved.
        /// </summary>
        private Location GetRandomLocation(Character actor, Location location, IEnumerable<int> values, bool isX)
        {
            var selector = new LocationSelector(null);
            foreach (var val in values)
            {
                Location target;
                if (isX)
                {
                    target = location.AddX(val);
                }
                else
                {
                    target = location.AddY(val);
                }
                if (selector.CanMove(target, actor))
                {
                    return target;
                }
            }
            return location;
        }

        /// <summary>
        /// diff is current minus reference, so a step by its sign moves further from the reference:
        /// current X 5 and reference X 3 give diff 2 and a step of +1. When the two coincide on
        /// this axis, +1 and -1 are both tried, in random order.
        /// </summary>
        private Location GetLocation(int diff, bool isX, Location location, Character actor)
        {
            if (diff == 0)
            {
                if (UserDataManager.Random.Next(2) == 0)
                {
                    return GetRandomLocation(actor, location, new List<int>() { 1, -1 }, isX);
                }
                else
                {
                    return GetRandomLocation(actor, location, new List<int>() { -1, 1 }, isX);
                }
            }

            return GetRandomLocation(actor, location, new List<int>() { diff / Math.Abs(diff) }, isX);
        }

        /// <summary>
        /// Each iteration measures the offset from the reference again, then steps once on X and
        /// once on Y. For example, start (2,2), reference (1,2) and range 1 give (3,2), then (3,3)
        /// or (3,1), if CanMove allows.
        /// </summary>
        private Location GetTargetLocation(Character actor, Location start, int rangeInt, Location location)
        {
            var result = start;
            for (int i = 0; i < rangeInt; i++)
            {
                var diffX = result.X - location.X;
                var diffY = result.Y - location.Y;
                var locationX = GetLocation(diffX, true, result, actor);
                var locationXY = GetLocation(diffY, false, locationX, actor);
                // If the X step left the square equal to the walk's start, X is tried once more
                // from the square reached by the Y step.
                if (locationX == start)
                {
                    result = GetLocation(diffX, true, locationXY, actor);
                }
                else
                {
                    result = locationXY;
                }
            }
            return result;
        }

        /// <summary>
        /// Collects the candidates with the smallest nonzero Manhattan distance from the actor.
        /// Characters standing on the actor's square are skipped.
        /// </summary>
        private List<Character> GetNearestCharacters(TargetResult targetResult, Character actor)
        {
            var result = new List<Character>();
            // A starting bound of 100 means only candidates closer than 100 squares can be
            // selected.
            int minus = 100;
            foreach (var item in targetResult.TargetCharacterIds.Select(p => DataContainerManager.CharacterContainer.Get(p)))
            {
                int a = actor.LocationX - item.LocationX;
                int b = actor.LocationY - item.LocationY;
                int diff = Math.Abs(a) + Math.Abs(b);
                if (diff != 0)
                {
                    if (diff < minus)
                    {
                        result.Clear();
                        result.Add(item);
                        minus = diff;
                    }
                    else if (diff == minus)
                    {
                        result.Add(item);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            return string.Format("キャラクターから{0}離れる", Range.GetActualValue());
        }
    }
}
