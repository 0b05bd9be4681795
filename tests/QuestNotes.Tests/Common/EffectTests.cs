/*
 * Runs damage and recovery effects from the hero against a goblin through the real action path,
 * then checks the goblin's hit points and the log text. The constructor gives each test a fresh
 * GameHost. Damage builds a physical fire-cut damage effect, and Act wraps effects in a
 * hero-to-goblin action and blocks until it ends. The expected numbers come from the hero's Fire 3
 * and Cut 2 and the goblin's fire defence 1, defence 2 and fire resistance.
 */
using System.Linq;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Effect.ValueModifier;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;
using Xunit;
using Character = QuestNotesCommon.Model.Entity.Character;

namespace QuestNotes.Tests.Common
{
    /// <summary>
    /// Joins the collection that turns off parallel runs, because GameHost writes UserDataManager's
    /// static state.
    /// </summary>
    [Collection(nameof(GameHost))]
    public class EffectTests
    {
        private readonly Character _hero;
        private readonly Character _goblin;

        public EffectTests()
        {
            // 火+3・斬+2 の攻撃者と、HP12・火防御1・防御2・火に耐性のある標的
            _hero = GameHost.Start();
            _hero.CharacterBase.RevisionData = new RevisionData { HP = 20, SP = 10, AP = 10, Will = 3, Fire = 3, Cut = 2 };
            // RefreshRevision runs after the assignment, so Fire 3 and Cut 2 are in place before
            // any test acts.
            _hero.RefreshRevision();
            _goblin = GameHost.Join("goblin", AISideType.Enemy, new Location(1, 0), p =>
            {
                p.HP = 12;
                p.FireDef = 1;
                p.Def = 2;
                p.TolerantDatas.Add(new TolerantData { ElementType = ElementType.Fire, TolerantType = TolerantType.Resist });
            });
        }

        private static EffectData Damage(int value, ValueModifierBase modifier = null)
        {
            var effect = (DamageEffect)EffectUtility.GetEffect(new EffectData { ClientEffectType = EffectType.Damage });
            effect.DamageEffectType = DamageEffectType.Physics;
            effect.ElementType = ElementType.Fire;
            effect.DamageType = DamageType.Cut;
            effect.Value = value.ToString();
            effect.ValueModifier = modifier;
            // DataReflect runs last, after every property is set, and only then is EffectData
            // returned for the action.
            effect.DataReflect();
            return effect.EffectData;
        }

        private void Act(params EffectData[] effects)
        {
            // Wait fails the test if the action takes more than five seconds or leaves any error
            // recorded.
            GameHost.Wait(ActionData.Create("hero", "goblin", _goblin.Location, effects).Invoke(false));
        }

        [Fact]
        public void DamageAddsTheBonusesTakesTheDefencesAndTheResistanceAndKnocksOutAtZero()
        {
            // (6 + 火3-1 + 斬2-0 - 防御2) = 8、火に耐性: 8 - 8/3 = 6
            Act(Damage(6));

            Assert.Equal(6, _goblin.DamageHP);
            Assert.Equal(6, _goblin.CurrentHP);
            Assert.False(_goblin.IsKnockedOut());
            Assert.Contains(GameHost.View.Messages, p => p.Contains("goblinに6のダメージ"));

            // The same 6 damage against the 6 HP left brings CurrentHP to exactly 0, the
            // knocked-out boundary.
            Act(Damage(6));

            Assert.Equal(0, _goblin.CurrentHP);
            Assert.True(_goblin.IsKnockedOut());
        }

        [Fact]
        public void RecoveryGivesBackHitPoints()
        {
            _goblin.DamageHP = 8;
            var effect = (RecoverEffect)EffectUtility.GetEffect(new EffectData { ClientEffectType = EffectType.Recover });
            effect.Value = "5";
            effect.DataReflect();

            Act(effect.EffectData);

            Assert.Equal(3, _goblin.DamageHP);
            Assert.Contains(GameHost.View.Messages, p => p.Contains("goblinは5回復した"));
        }

        [Fact]
        public void ARateModifierDoublesOrHalvesTheRolledValue()
        {
            // 基本値6が12になり: (12 + 2 + 2 - 2) = 14、火に耐性: 14 - 4 = 10
            Act(Damage(6, new RateValueModifier { RateValuModifierType = RateValuModifierType.Double }));
            // Resistance removes a third, rounded down: 14 / 3 = 4, just as 8 / 3 = 2 in the first
            // test and 5 / 3 = 1 below.
            Assert.Equal(10, _goblin.DamageHP);

            // 基本値6が3になり: (3 + 2 + 2 - 2) = 5、火に耐性: 5 - 1 = 4
            _goblin.RefreshStatus();
            // The expected 4 counts only this act's damage, so it relies on RefreshStatus having
            // cleared the 10 from the first act.
            Act(Damage(6, new RateValueModifier { RateValuModifierType = RateValuModifierType.Half }));
            Assert.Equal(4, _goblin.DamageHP);
        }
    }
}
