/*
 * Event data for a move: direction, speed, and the current and target locations, all freely
 * settable.
 */
using System;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Board;

namespace QuestNotesCommon.Model.Entity {
    public class MovingEventArgs : EventArgs {
        public Directions Direction { get; set; }

        public Location TargetLocation { get; set; }

        public Location CurrentLocation { get; set; }

        public MoveSpeed Speed { get; set; }
    }
}
