/*
 * Maps a numeric value to a user tier and supplies per-tier rules for comparison and character
 * count.
 */
namespace QuestNotesCommon.Enums
{
    public static class UserTypeUtility
    {
        /// <summary>
        /// Thresholds are checked from the top: 1000 or more is Patron4, 500 is Patron3, 300 is
        /// Patron2, and anything lower, negatives included, is Free. Patron1 is never returned.
        /// </summary>
        public static UserType GetUserTypeFromValue(int value)
        {
            if(value >= 1000)
            {
                return UserType.Patron4;
            }
            if (value >= 500)
            {
                return UserType.Patron3;
            }
            if (value >= 300)
            {
                return UserType.Patron2;
            }
            return UserType.Free;
        }
    }

    public static class UserTypeExtend
    {
        /// <summary>
        /// Administrator passes every check; other tiers compare by their underlying enum value.
        /// </summary>
        public static bool IsGreaterThanOrEqual(this UserType userType, UserType to)
        {
            if(userType == UserType.Administrator)
            {
                return true;
            }

            return (int)userType >= (int)to;
        }

        /// <summary>
        /// Tiers not listed, Administrator among them, fall back to 5.
        /// </summary>
        public static int GetCharacterCount(this UserType userType)
        {
            if(userType == UserType.Free || userType == UserType.Patron1)
            {
                return 3;
            }
            if (userType == UserType.Patron2)
            {
                return 5;
            }
            if(userType == UserType.Patron3)
            {
                return 7;
            }
            if(userType == UserType.Patron4)
            {
                return 10;
            }
            return 5;
        }
    }
}
