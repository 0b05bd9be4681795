/*
 * Carries the parameters of one move request, identified by a fresh GUID string so MoveMonitor can
 * match completion notices to it.
 */
using System;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Board
{
    public class MoveContext
    {
        public MoveContext()
        {
            Speed = MoveSpeed.Default;
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }

        public MoveSpeed Speed { get; set; }

        public Location Location { get; set; }

        public MoveNotificationType Notification { get; set; }

        public int? Count { get; set; }

        public bool IsThrough { get; set; }

        public bool IgnoreWait { get; set; }

        public string OperatedBy { get; set; }

        public DateTime UpdateAt { get; set; }

        /// <summary>
        /// Copies every setting except Location, which is replaced, and Id. The constructor gives
        /// the copy its own new Id and a default speed before the initializer overwrites Speed, so
        /// completions of the copy never match the original.
        /// </summary>
        public MoveContext CopyFor(Location location)
        {
            return new MoveContext()
            {
                Location = location,
                Speed = Speed,
                Notification = Notification,
                Count = Count,
                IsThrough = IsThrough,
                IgnoreWait = IgnoreWait,
                OperatedBy = OperatedBy,
                UpdateAt = UpdateAt
            };
        }
    }
}
