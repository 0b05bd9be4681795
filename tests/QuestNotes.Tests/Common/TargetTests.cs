/*
 * Checks the game's trigger and target rules against a small fixed board that GameHost sets up
 * before every test. Each test builds triggers, comparison operators or a target selector, then
 * asserts the booleans or the character ids they produce. Status and target results depend on both
 * HP, position and condition, so the goblin's set HP, the knocked-out bat and the far orc each
 * show what a rule keeps or drops.
 */
using System.Collections.Generic;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Target;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Utility.DefaultFactory;
using Xunit;
using Character = QuestNotesCommon.Model.Entity.Character;

namespace QuestNotes.Tests.Common
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters because GameHost is
    /// reached only through static calls that every test here shares.
    /// </summary>
    [Collection(nameof(GameHost))]
    public class TargetTests
    {
        private readonly Character _hero;

        /// <summary>
        /// xUnit builds a new instance for each test, so this board setup runs again before every
        /// test.
        /// </summary>
        public TargetTests()
        {
            // hero (0,0) と味方 knight (1,1)、敵 goblin (2,1)・倒れた bat (1,0)・遠くの orc (5,5)
            _hero = GameHost.Start();
            GameHost.Join("knight", AISideType.Player, new Location(1, 1));
            // The goblin's HP of 12 is what the status-trigger test's numbers rest on.
            GameHost.Join("goblin", AISideType.Enemy, new Location(2, 1), p => p.HP = 12);
            // The bat stands next to the hero but is knocked out, so the range test expects it
            // left out even where distance alone would keep it.
            GameHost.Join("bat", AISideType.Enemy, new Location(1, 0)).Condition.Add(DefaultConditionFactory.CreateKnockout());
            GameHost.Join("orc", AISideType.Enemy, new Location(5, 5));
        }

        [Fact]
        public void AStatusTriggerComparesTheCurrentValueAndACounterTriggerInvertsIt()
        {
            var goblin = QuestNotesCommon.DataContainer.DataContainerManager.CharacterContainer.Get("goblin");
            // With 4 damage against 12 HP the current HP is 8, so LessOrEqual 8 holds and
            // LessOrEqual 7 does not.
            goblin.DamageHP = 4;
            var trigger = new StatusTrigger { Status = Statuses.CurrentHP, Type = ComparisonOperator.LessOrEqual, Value = 8 };

            Assert.True(trigger.IsTriggered(new TriggerContext(goblin)));
            trigger.Value = 7;
            Assert.False(trigger.IsTriggered(new TriggerContext(goblin)));
            // A counter trigger reports the opposite of its comparison, so the failing check
            // against 7 now passes.
            trigger.IsCounterTrigger = true;
            Assert.True(trigger.IsTriggered(new TriggerContext(goblin)));

            // 8 / 12 = 66%
            var percent = new StatusTrigger { Status = Statuses.CurrentHP, IsPercent = true, Type = ComparisonOperator.Greater, Value = 66 };
            // Greater fails because the percentage compared is 66, equal to the value and not
            // above it.
            Assert.False(percent.IsTriggered(new TriggerContext(goblin)));
        }

        [Fact]
        public void AComparisonOperatorMatchesNumbersAndVariableText()
        {
            Assert.True(ComparisonOperator.GreaterOrEqual.IsMatch(7, 7));
            Assert.False(ComparisonOperator.Greater.IsMatch(7, 7));
            Assert.True(ComparisonOperator.NotEqual.IsMatch(1, 2));
            // Text operands are compared too: the test expects "True" to equal "1", an empty
            // string to count as less than "1", and the non-numeric "abc" to fail.
            Assert.True(ComparisonOperator.Equal.IsMatch("True", "1"));
            Assert.True(ComparisonOperator.Less.IsMatch("", "1"));
            Assert.False(ComparisonOperator.Less.IsMatch("abc", "1"));
        }

        [Fact]
        public void ABridgedItemOrSkillTriggerKeepsTheConditionIdItChecks()
        {
            // 他のプレイヤーへブリッジする前に参照値を直しても、状態IDはそのまま
            var clear = (ClearConditionEffect)EffectUtility.GetEffect(new EffectData { ClientEffectType = EffectType.ClearCondition });
            clear.ConditionId = "毒";
            // The effect is reflected after its ConditionId is set and before its EffectData is
            // used in the match below.
            clear.DataReflect();
            var item = new ItemTrigger { EffectTrigger = new EffectTrigger { EffectType = EffectType.ClearCondition, Value = "毒" } };
            var skill = new SkillTrigger { EffectTrigger = new EffectTrigger { EffectType = EffectType.ClearCondition, Value = "毒" } };

            item.FixReferenceValue(new EventInvoker());
            skill.FixReferenceValue(new EventInvoker());

            // The item trigger is checked by matching real effect data, the skill trigger by
            // reading its stored value directly.
            Assert.True(item.EffectTrigger.IsMatch(clear.EffectData, null));
            Assert.Equal("毒", skill.EffectTrigger.Value);
        }

        [Fact]
        public void EnemiesInRangeAreTheStandingEnemiesWithinTheDistance()
        {
            // Each case below swaps one of the two targets while keeping the other, and asserts
            // the exact ids in their order.
            var selector = new TargetSelector
            {
                Targets = new List<TargetBase>
                {
                    new TriggerTarget { Trigger = new SideTrigger { Type = SideType.Enemy } },
                    new RangeTarget { SpecialRangeType = SpecialRangeType.Range, Type = ComparisonOperator.LessOrEqual, Range = 2 },
                },
            };

            // Only goblin qualifies: orc is too far away, and the bat, though within range, is
            // knocked out.
            Assert.Equal(new[] { "goblin" }, selector.GetTargetResult(new TargetContext(_hero)).TargetCharacterIds);

            selector.Targets[1] = new RangeTarget { SpecialRangeType = SpecialRangeType.Farthest };
            // Farthest keeps both standing enemies, with the farther orc first; the bat stays
            // excluded.
            Assert.Equal(new[] { "orc", "goblin" }, selector.GetTargetResult(new TargetContext(_hero)).TargetCharacterIds);

            selector.Targets[0] = new TriggerTarget { Trigger = new SideTrigger { Type = SideType.Side } };
            selector.Targets[1] = new RangeTarget { SpecialRangeType = SpecialRangeType.Nearest };
            // With the hero's own side and Nearest, the hero itself at distance 0 comes before
            // knight.
            Assert.Equal(new[] { "hero", "knight" }, selector.GetTargetResult(new TargetContext(_hero)).TargetCharacterIds);
        }
    }
}
