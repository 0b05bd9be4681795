/*
 * Replaces the target with the square halfway between the actor and the first candidate character.
 * When that candidate does not resolve, the existing TargetLocation is used instead. Halfway is
 * either the coordinate midpoint or a point on the LocationSelector shortest path, depending on
 * ByPath. The candidate id list is emptied in every case.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using System;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Target
{
    [Header("中間地点")]
    [Description("自分と判定中の対象との中間地点を対象に指定します。")]
    public class BetweenTarget : LocationTargetBase
    {
        [Header("道のりによる指定")]
        [Description("道のりによる指定をするかどうかを設定します。")]
        public bool ByPath { get; set; }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            Character target = DataContainerManager.CharacterContainer.Get(targetResult.TargetCharacterIds.FirstOrDefault());
            Location? location = targetResult.TargetLocation;
            // A resolved character takes precedence over any location already in the result.
            if (target != null)
            {
                location = new Location(target.LocationX, target.LocationY);
            }

            if (location != null)
            {
                if (!ByPath)
                {
                    // Integer division truncates: actor (1,1) and target (4,6) give (2,3).
                    targetResult.TargetLocation = new Location((location.Value.X + context.Actor.LocationX) / 2, (location.Value.Y + context.Actor.LocationY) / 2);
                }
                else
                {
                    var selector = new LocationSelector(null);
                    var result = selector.GetShortestPath(context.Actor, location.Value, false);
                    // An empty path clears the location, because there is no square to pick.
                    if(result.Count == 0)
                    {
                        targetResult.TargetLocation = null;
                    }
                    else
                    {
                        // Picks the entry just before the middle of the path: 5 entries give index
                        // 1, and 1 entry gives index 0.
                        targetResult.TargetLocation = result[Math.Max(result.Count / 2 - 1, 0)];
                    }
                }
            }
            targetResult.TargetCharacterIds.Clear();
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            string by = ByPath ? "道のりで" : "";
            return string.Format("{0}中間地点", by);
        }
    }
}
