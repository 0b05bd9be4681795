/*
 * Tells whether a flag-combined direction is diagonal, meaning it holds Up or Down together with
 * Left or Right.
 */
namespace QuestNotesCommon.Enums
{
    public static class DirectionsExtension
    {
        /// <summary>
        /// Extra flags do not matter, so Up|Down|Left still counts as diagonal, while Left|Right
        /// alone does not.
        /// </summary>
        public static bool IsSkew(this Directions direction)
        {
            if (direction.HasFlag(Directions.Down) && direction.HasFlag(Directions.Left))
            {
                return true;
            }
            if (direction.HasFlag(Directions.Down) && direction.HasFlag(Directions.Right))
            {
                return true;
            }
            if (direction.HasFlag(Directions.Up) && direction.HasFlag(Directions.Left))
            {
                return true;
            }
            if (direction.HasFlag(Directions.Up) && direction.HasFlag(Directions.Right))
            {
                return true;
            }

            return false;
        }
    }
}
