/*
 * Checks, on models built in memory, which equipment slots each item type accepts, how a class
 * gains and takes levels through GiveExperience, CanGetSkill and Levelup, and what a skill
 * level-up offers and spends. The two message tests start with GameHost.Start, whose hero owns the
 * class or pays the CP, and they read what was sent with GameHost.Sent<T>.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotes.Tests.Common;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The rules the character, item and skill panels rest on: the slots an item may go in, what a class level-up
    /// costs, and what a skill level-up offers and spends
    /// </summary>
    [Collection(nameof(GameHost))]
    public class CharacterRuleTests
    {
        /// <summary>
        /// Only the item's Type is set, as the int value of the ItemType, so CanEquip has nothing
        /// but the type to decide from.
        /// </summary>
        private static CharacterItem Item(ItemType type)
        {
            return new CharacterItem { Item = new Item { Type = (int)type } };
        }

        /// <summary>
        /// Each type is tried in one slot it fits; Sword, Body and Accessory are also tried in one
        /// slot they do not fit.
        /// </summary>
        [Fact]
        public void AnItemGoesOnlyInTheSlotsOfItsType()
        {
            Assert.True(Item(ItemType.Sword).CanEquip(EquipPositions.Right));
            Assert.True(Item(ItemType.Shield).CanEquip(EquipPositions.Left));
            Assert.False(Item(ItemType.Sword).CanEquip(EquipPositions.Protective));
            Assert.True(Item(ItemType.Body).CanEquip(EquipPositions.Body));
            Assert.False(Item(ItemType.Body).CanEquip(EquipPositions.Right));
            Assert.True(Item(ItemType.Head).CanEquip(EquipPositions.Head));
            Assert.True(Item(ItemType.Accessory).CanEquip(EquipPositions.Waist));
            Assert.False(Item(ItemType.Accessory).CanEquip(EquipPositions.Left));
        }

        [Fact]
        public void AClassLevelUpCostsAClassLevelEarnedByDoublingExperience()
        {
            var hero = GameHost.Start();
            var characterClass = new CharacterClass { Class = new Class { Id = "Warrior" }, Level = 1, ActualLevel = 1 };
            hero.CharacterBase.CharacterClass.Add(characterClass);
            // Level and ActualLevel both start at 1, so there is no earned level to take yet.
            Assert.False(characterClass.CanGetSkill());

            // One point earns LV2: ActualLevel becomes 2, which is above Level, and that is what
            // lets CanGetSkill answer true.
            Assert.True(characterClass.GiveExperience());
            Assert.True(characterClass.CanGetSkill());
            // Levelup takes the earned level with the skill id given: Level catches up to 2, and a
            // ClassMessage of type Up carrying that id is sent.
            characterClass.Levelup("class-skill:Warrior");
            Assert.Equal(2, characterClass.Level);
            Assert.False(characterClass.CanGetSkill());
            Assert.Contains(GameHost.Sent<ClassMessage>(), p => p.Type == ClassMessageType.Up && p.SkillId == "class-skill:Warrior");

            // LV3 には2点、LV4 には4点、LV5 が最高
            Assert.False(characterClass.GiveExperience());
            // This second call completes the two points for LV3, after the call above returned
            // false with the first point; the next requirement then doubles to 4.
            Assert.True(characterClass.GiveExperience());
            Assert.Equal(3, characterClass.ActualLevel);
            Assert.Equal(4, characterClass.NextRequireExperience);
            // At MaxLevel no more experience is taken, and GiveExperience returns false.
            characterClass.ActualLevel = CharacterClass.MaxLevel;
            Assert.False(characterClass.GiveExperience());

            // With the class's ActualLevel (MaxLevel) above its Level (2), CanGetSkill still
            // answers false once the hero's own ActualLevel is 5.
            hero.ActualLevel = 5;
            Assert.False(characterClass.CanGetSkill());
        }

        [Fact]
        public void ASkillLevelUpOffersItsRaisableEffectsAndSpendsThreeSkillPoints()
        {
            var hero = GameHost.Start();
            // The player character is linked back to its CharacterBase and given 4 CP before the
            // view model spends from it.
            hero.CharacterBase.PlayerCharacter.CharacterBase = hero.CharacterBase;
            hero.CharacterBase.PlayerCharacter.CP = 4;
            var damage = (DamageEffect)EffectUtility.GetEffect(new EffectData { ClientEffectType = EffectType.Damage, Index = 1 });
            damage.DataReflect();
            var skill = new CharacterSkill
            {
                Id = "strike",
                Level = 1,
                Skill = new Skill { Id = "class-skill:Warrior", MaxLevel = 5, SkillTimingType = SkillTimingType.Action, EffectList = new List<EffectData> { damage.EffectData } },
            };
            // A passive skill with levels to spare (1 of 10) gets no choices, while the Action
            // skill below gets one.
            var passive = new CharacterSkill { Level = 1, Skill = new Skill { MaxLevel = 10, SkillTimingType = SkillTimingType.Passive } };

            var choices = SkillLevelUpData.GetLevelUpDatas(skill).ToList();
            Assert.Empty(SkillLevelUpData.GetLevelUpDatas(passive));
            // The one choice is a Support effect with Index 1, not the Damage effect the skill
            // holds.
            var choice = Assert.Single(choices);
            Assert.Equal(EffectType.Support, choice.EffectData.ClientEffectType);
            Assert.Equal(1, choice.EffectData.Index);

            new SkillLevelUpViewModel { CharacterSkill = skill }.SendLevelUpMessage(choice);
            // The spend is checked against SkillLevelUpData.RequreCP rather than a literal, so the
            // check follows that constant.
            Assert.Equal(4 - SkillLevelUpData.RequreCP, hero.CharacterBase.PlayerCharacter.CP);
            Assert.Equal("strike", Assert.Single(GameHost.Sent<SkillLevelUpMessage>()).CharacterSkillId);

            // With the hero's ActualLevel at 5, a second request adds no message: Sent with its
            // argument 2 still finds a single one.
            hero.ActualLevel = 5;
            new SkillLevelUpViewModel { CharacterSkill = skill }.SendLevelUpMessage(choice);
            Assert.Single(GameHost.Sent<SkillLevelUpMessage>(2));
        }
    }
}
