/*
 * Extension checks and a pairing for Statuses: which statuses are boolean, which are the six basic
 * abilities, which carry a dice value, and which status stands opposite a given one.
 */
namespace QuestNotesCommon.Enums
{
    public static class StatusesExtend
    {
        public static bool IsBooleanStatus(this Statuses status)
        {
            return status == Statuses.IsVisible ||
                status == Statuses.IsPartyMember ||
                status == Statuses.IsLocal ||
                status == Statuses.IsAttachedBy;
        }

        public static bool IsBasicStatus(this Statuses status)
        {
            if(status == Statuses.Agility ||
                status == Statuses.Strength ||
                status == Statuses.Constitution ||
                status == Statuses.Dexterity ||
                status == Statuses.Intelligence ||
                status == Statuses.Sense
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Atk, Matk, Hit, Flee and Resist return true. Def and Mdef return false, though they are
        /// paired with Atk and Matk below.
        /// </summary>
        public static bool HasDiceValue(this Statuses status)
        {
            if (status == Statuses.Atk ||
                status == Statuses.Matk ||
                status == Statuses.Hit ||
                status == Statuses.Flee ||
                status == Statuses.Resist
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pairs are symmetric: Agility–Dexterity, Strength–Constitution, Intelligence–Sense,
        /// Atk–Def, Matk–Mdef and Hit–Flee, so applying it twice to a paired status returns that
        /// status. Any other status, Resist included, gives Statuses.None.
        /// </summary>
        public static Statuses GetOppositeStatus(this Statuses status)
        {
            if (status == Statuses.Agility)
            {
                return Statuses.Dexterity;
            }
            if (status == Statuses.Dexterity)
            {
                return Statuses.Agility;
            }
            if (status == Statuses.Atk)
            {
                return Statuses.Def;
            }
            if (status == Statuses.Def)
            {
                return Statuses.Atk;
            }
            if (status == Statuses.Constitution)
            {
                return Statuses.Strength;
            }
            if (status == Statuses.Strength)
            {
                return Statuses.Constitution;
            }
            if (status == Statuses.Flee)
            {
                return Statuses.Hit;
            }
            if (status == Statuses.Hit)
            {
                return Statuses.Flee;
            }
            if (status == Statuses.Intelligence)
            {
                return Statuses.Sense;
            }
            if (status == Statuses.Sense)
            {
                return Statuses.Intelligence;
            }
            if (status == Statuses.Matk)
            {
                return Statuses.Mdef;
            }
            if (status == Statuses.Mdef)
            {
                return Statuses.Matk;
            }

            return Statuses.None;
        }
    }
}
