/*
 * Checks dice rolling with the random seeded by GameHost.Start, how critical and fumble results
 * are judged, and a dice effect that changes rolled dice. Expected replays a new Random with the
 * same seed so the dice can be compared value for value. This holds only if the roll draws from a
 * freshly seeded shared random in the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Command.ScriptCommand;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Effect.DiceChanger;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;
using Xunit;

namespace QuestNotes.Tests.Common
{
    [Collection(nameof(GameHost))]
    public class DiceTests
    {
        public DiceTests()
        {
            GameHost.Start(seed: 7);
        }

        private static List<int> Expected(int seed, int count)
        {
            var random = new Random(seed);
            // Next(1, 7) gives values from 1 to 6, one for each die.
            return Enumerable.Range(0, count).Select(p => random.Next(1, 7)).ToList();
        }

        [Fact]
        public void RollByTextRollsTheDiceWithTheSharedRandomAndAddsTheRevision()
        {
            var roll = DiceUtility.RollByText("2d6+3");

            Assert.Equal(Expected(7, 2), roll.Dices);
            Assert.Equal("hero", roll.CharacterId);
            // The revision is added to the sum of the dice. For example, 4 and 2 with +3 gives 9.
            Assert.Equal(roll.Dices.Sum() + 3, roll.GetResultValue());
            Assert.False(roll.IsCheck());
        }

        [Fact]
        public void RollByTextWithAComparisonIsACheckAgainstTheTarget()
        {
            var roll = DiceUtility.RollByText("2d6>=7");

            Assert.Equal(ComparisonOperator.GreaterOrEqual, roll.DiceTargetValue.ComparisonOperator);
            Assert.Equal(7, roll.DiceTargetValue.TargetValue);
            Assert.Equal(roll.Dices.Sum() >= 7, roll.DiceTargetValue.IsSuccess(roll));
            Assert.Equal(Expected(7, 2), roll.Dices);
        }

        [Fact]
        public void ThreeEqualFirstDiceAreACriticalOrAFumbleThatDecidesTheCheck()
        {
            // Only the first three dice count. [6,6] has too few, and [1,6,6,6] has three equal
            // dice that aren't the first three, so both give None.
            Assert.Equal(HitResult.Critical, DiceUtility.GetDiceResult(new[] { 5, 5, 5, 1 }));
            Assert.Equal(HitResult.Fumble, DiceUtility.GetDiceResult(new[] { 3, 3, 3 }));
            Assert.Equal(HitResult.None, DiceUtility.GetDiceResult(new[] { 6, 6 }));
            Assert.Equal(HitResult.None, DiceUtility.GetDiceResult(new[] { 1, 6, 6, 6 }));

            var check = new DiceTargetValue { ComparisonOperator = ComparisonOperator.GreaterOrEqual, TargetValue = 100 };
            // The sum of 18 alone would fail against 100, and the sum of 3 would pass against 0.
            // The three equal dice give the opposite outcomes.
            Assert.True(check.IsSuccess(new DiceRoll { Dices = { 6, 6, 6 } }));
            check.TargetValue = 0;
            Assert.False(check.IsSuccess(new DiceRoll { Dices = { 1, 1, 1 } }));
        }

        [Fact]
        public void ADiceEffectChangesTheRolledDiceAndTheHitValue()
        {
            var effect = (DiceEffect)EffectUtility.GetEffect(new EffectData { ClientEffectType = EffectType.Dice });
            effect.DiceChanger = new OrderDiceChanger { Count = 1, To = 6 };
            // DataReflect writes the changer into EffectData, and the applied effect is rebuilt
            // from that data, so the round trip is tested too.
            effect.DataReflect();
            var applied = (DiceEffect)effect.EffectData.GetEffect();
            var action = new ActionData { HitDices = { 2, 5, 1 }, HitValue = 10 };

            Assert.True(applied.Apply(new ReactionData(), action));

            Assert.Equal(new[] { 2, 5, 6 }, action.HitDices);
            // HitValue rises by the change to the die, from 1 to 6, so 10 becomes 15.
            Assert.Equal(15, action.HitValue);
            Assert.Equal("[2,5,1] => [2,5,6]", applied.DiceChanger.GetResultText(applied.EffectData));
        }
    }
}
