/*
 * Helpers for the three nest flags inside an EditableTimingType value: one strips all three, the
 * other picks the one in effect.
 */
namespace QuestNotesCommon.Enums
{
    public static class EditableTimingTypeExtend
    {
        public static EditableTimingType RemoveNestFlag(this EditableTimingType type)
        {
            return type & ~EditableTimingType.CanNest & ~EditableTimingType.NotNest & ~EditableTimingType.OnlyNest;
        }
        /// <summary>
        /// NotNest wins over OnlyNest when both are set. CanNest is returned when neither is set,
        /// even if the CanNest bit itself is absent.
        /// </summary>
        public static EditableTimingType GetNestFlag(this EditableTimingType type)
        {
            if(type.HasFlag(EditableTimingType.NotNest))
            {
                return EditableTimingType.NotNest;
            }
            if(type.HasFlag(EditableTimingType.OnlyNest))
            {
                return EditableTimingType.OnlyNest;
            }
            return EditableTimingType.CanNest;
        }
    }
}
