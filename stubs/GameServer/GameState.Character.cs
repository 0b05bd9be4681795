// Part of the game-server stand-in (see Program.cs): the data the character, item and skill panels use: a skill for each
// basic class (learned at a class level-up, with an effect a skill level-up can raise) and the potion's effect.
using System.Collections.Generic;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Utility.BasicIds;

namespace GameServer
{
    public partial class GameState
    {
        /// <summary>
        /// the items used up (ItemMessage Use), by id, until the use is cancelled
        /// </summary>
        public readonly Dictionary<string, CharacterItem> UsedItems = new Dictionary<string, CharacterItem>();

        /// <summary>
        /// the skill each basic class teaches at its first level-up (its id is "class-skill:" and the class id)
        /// </summary>
        private static readonly Dictionary<ClassType, string> ClassSkillNames = new Dictionary<ClassType, string>
        {
            { ClassType.Warrior, "強打" }, { ClassType.Acolyte, "聖撃" }, { ClassType.Mage, "魔弾" },
            { ClassType.Thief, "急所突き" }, { ClassType.Archer, "狙い撃ち" },
        };

        /// <summary>
        /// the class skills (an action that deals damage to one target, the damage an effect of its own that a skill
        /// level-up raises) and the potion, which recovers hit points
        /// </summary>
        private void AddCharacterData()
        {
            foreach (var type in BasicClassTypes.GetBasicClasses())
            {
                var damage = (DamageEffect)EffectUtility.GetEffect(new EffectData { ClientEffectType = EffectType.Damage, Index = 1 });
                damage.DamageEffectType = type == ClassType.Mage || type == ClassType.Acolyte ? DamageEffectType.Magic : DamageEffectType.Physics;
                damage.Value = "3";
                damage.DataReflect();
                var name = ClassSkillNames[type];
                Skills["class-skill:" + type] = new Skill
                {
                    Id = "class-skill:" + type,
                    Name = name,
                    Description = LabelAttribute.GetText(type) + "が覚える技です。",
                    RequireClass = type.ToString(),
                    MaxLevel = 5,
                    SkillType = SkillType.Class,
                    SkillTimingType = SkillTimingType.Action,
                    AP = 3,
                    SP = 2,
                    Range = 1,
                    IsEnableUserLevelup = true,
                    IsSharable = true,
                    EffectList = new List<EffectData> { damage.EffectData },
                };
            }
            var recover = (RecoverEffect)EffectUtility.GetEffect(new EffectData { ClientEffectType = EffectType.Recover });
            recover.Value = "5";
            recover.DataReflect();
            Items["potion"].EffectListUse = new List<EffectData> { recover.EffectData };
        }
    }
}
