/*
 * Describes one colored board tip, a Location, Range and TipColorType, and tests whether two tips
 * overlap.
 */
using System;
using System.Linq;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Target;

namespace QuestNotesCommon.ViewModel.Board
{
    using Range = QuestNotesCommon.Model.Target.Range;
    public class TipColorRange
    {
        public Location Location { get;  }
        public Range Range { get;  }
        public TipColorType Type { get; }

        public TipColorRange(Location location, Range range, TipColorType type)
        {
            Location = location;
            Range = range;
            Type = type;
        }

        /// <summary>
        /// Each axis is checked separately: the offset must not exceed the sum of both Max values
        /// nor fall below both Min values. E.g. (0,0) Max 2 Min 1 against (3,1) Max 2 Min 0 gives
        /// dx 3 ≤ 4 and dy 1 ≤ 4, so true.
        /// </summary>
        public bool IsCollided(TipColorRange colorRange)
        {
            var dx = Math.Abs(colorRange.Location.X - Location.X);
            var dy = Math.Abs(colorRange.Location.Y - Location.Y);
            var maxDistance = colorRange.Range.Max + Range.Max;

            if (dx > maxDistance)
                return false;

            if (dx < colorRange.Range.Min && dx < Range.Min)
                return false;

            if (dy > maxDistance)
                return false;
        
            if (dy < colorRange.Range.Min && dy < Range.Min)
                return false;

            return true;
        }
    }
}
