/*
 * Randomizes the result using UserDataManager.Random. Either the candidate ids are shuffled, or,
 * when IsLocation is set, one random board square accepted by BoardUtility.HasTip is chosen and
 * the characters are cleared. IsLocation also decides whether this counts as a location target.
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
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Target
{
    [Header("ランダム")]
    [Description("対象候補をランダムな順番にします。")]
    public class RandomTarget : TargetBase
    {
        [Description("ランダムな地点を設定します。")]
        [Header("地点")]
        public bool IsLocation { get; set; }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            if (IsLocation)
            {
                SetRandomLocation(targetResult, context.Actor);
            }
            else if (targetResult.TargetCharacterIds.Count > 0)
            {
                targetResult.TargetCharacterIds.Shuffle();
            }
        }

        private void SetRandomLocation(TargetResult targetResult, Character actor)
        {
            var random = UserDataManager.Random;
            Location? location = null;
            // Stops after 500 draws, so a board with few or no accepted squares cannot loop
            // forever.
            for (int i = 0; location == null && i < 500; i++)
            {
                // Next(n) returns 0 to n-1, so draws stay inside the board size.
                var locationX = random.Next(UserDataManager.BoardData.Size.X);
                var locationY = random.Next(UserDataManager.BoardData.Size.Y);
                var newLocation = new Location(locationX, locationY);
                if (BoardUtility.HasTip(newLocation))
                {
                    location = newLocation;
                }
            }

            // If no square was found, the previous TargetLocation is kept, while the candidate ids
            // are still cleared.
            if (location != null)
            {
                targetResult.TargetLocation = location.Value;
            }
            targetResult.TargetCharacterIds.Clear();
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            if (IsLocation)
            {
                return string.Format("ランダムな地点");
            }
            else
            {
                return string.Format("ランダムなキャラクター");
            }
        }

        /// <summary>
        /// Follows IsLocation, so the base IsSingleSelection is true only in location mode.
        /// </summary>
        public override bool IsLocationTarget
        {
            get
            {
                return IsLocation;
            }
        }
    }
}
