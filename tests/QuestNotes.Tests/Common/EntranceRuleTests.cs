/*
 * Checks two entrance rules without a running game. The first is how many character slots each
 * user type gets and when a downgraded user must choose among them. The second is what raising or
 * lowering a status costs in points.
 */
using System;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using Xunit;

namespace QuestNotes.Tests.Common
{
    /// <summary>
    /// The rules the entrance rests on: the character slots of a user type, and the points a status costs
    /// </summary>
    public class EntranceRuleTests
    {
        // LoginViewModel.CheckUserTypeUpdated, AvailableSelectView, CharacterSelectViewModel.GetOwnCharacters
        [Fact]
        public void ADowngradedUserChoosesAsManySlotsAsTheNewTypeAllowsForAWeek()
        {
            Assert.Equal(new[] { 3, 3, 5, 7, 10 },
                new[] { UserType.Free, UserType.Patron1, UserType.Patron2, UserType.Patron3, UserType.Patron4 }.Select(p => p.GetCharacterCount()));
            // Free with a highest type of Patron2 is a downgrade. The user must choose, and until
            // a choice is stored the first three ids, matching Free's count of 3, are available.
            var user = new User { Id = "u", UserType = UserType.Free, HighestUserType = UserType.Patron2 };
            Assert.False(user.TypeChangedState());
            Assert.True(user.IsRequiredSelectAvailableCharacter());
            Assert.Equal(new[] { "u@0", "u@1", "u@2" }, user.GetActualAvailableCharacterIds());

            // A stored choice from six days ago is used and still needs confirming. One from eight
            // days ago no longer does, so the cut-off lies between the two.
            user.AvailableCharacterIds = "u@0,u@3,u@4";
            user.AvailableCharacterIdsUpdate = DateTime.Now.AddDays(-6);
            Assert.Equal(new[] { "u@0", "u@3", "u@4" }, user.GetActualAvailableCharacterIds());
            Assert.True(user.IsRequiredSelectAvailableCharacter());
            user.AvailableCharacterIdsUpdate = DateTime.Now.AddDays(-8);
            Assert.False(user.IsRequiredSelectAvailableCharacter());
        }

        [Fact]
        public void AnUpgradedUserUsesEverySlotOfTheNewTypeWithoutChoosing()
        {
            // The current type is above the highest type, so this counts as a change. No choice is
            // asked for, and all 7 Patron3 slots are available.
            var user = new User { Id = "u", UserType = UserType.Patron3, HighestUserType = UserType.Free };

            Assert.True(user.TypeChangedState());
            Assert.False(user.IsRequiredSelectAvailableCharacter());
            Assert.Equal(7, user.GetActualAvailableCharacterIds().Count());
        }

        // StatusView: 20 points at creation, every status at 10 and none below 6
        [Fact]
        public void AStatusCostsTwoPointsBelowTenThenOneMoreEveryFive()
        {
            // Costs for the steps from 6 up to 15: 2 each from 6 to 9, 3 each from 10 to 14, and 4
            // from 15.
            Assert.Equal(new[] { 2, 2, 2, 2, 3, 3, 3, 3, 3, 4 }, Enumerable.Range(6, 10).Select(StatusUtility.GetRequipreNextCP));
            // Lowering from 15 refunds what raising from 14 cost, so the two functions are offsets
            // of each other.
            Assert.Equal(StatusUtility.GetRequipreNextCP(14), StatusUtility.GetRequiprePrevisouCP(15));
            // Raising from 10 through 15 costs 3 × 5 + 4 = 19, one less than the 20 points given
            // at creation.
            Assert.Equal(19, Enumerable.Range(10, 6).Sum(StatusUtility.GetRequipreNextCP));
        }
    }
}
