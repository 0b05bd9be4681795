/*
 * Measures a character's load in two ways: a count limit on carried items, and a weight margin for
 * hands and body. Each margin is a status times five minus the summed weight of the matching
 * equipped slots. A negative margin becomes up to three tiered penalty effects. Items marked as
 * temporarily deleted are left out of both the count and the total weight.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Model.Character
{
    public class Weight
    {
        public const int MaxItemCount = 20;

        private Entity.Character _character;

        public Weight(Entity.Character character)
        {
            _character = character;
        }

        /// <summary>
        /// Empty slots arrive as null and count as 0.
        /// </summary>
        private int GetItemWeight(Entity.CharacterItem characterItem)
        {
            if (characterItem != null)
            {
                return characterItem.Item.Weight;
            }

            return 0;
        }

        public int GetTotalWeight()
        {
            return
                _character.CharacterBase.CharacterItem.Where(p => !p.IsTempDelete).Sum(p => GetItemWeight(p));
        }

        /// <summary>
        /// With 19 items and additional 2, the count of 21 exceeds the limit of 20, so the answer
        /// is true; exactly 20 is still allowed.
        /// </summary>
        public bool IsTotalOver(int additional = 0)
        {
            return
                _character.CharacterBase.CharacterItem.Where(p => !p.IsTempDelete).Count() + additional > MaxItemCount;
        }


        public int GetHandWeight()
        {
            return GetItemWeight(_character.Equip.GetEquipItem(EquipPositions.Right)) +
                   GetItemWeight(_character.Equip.GetEquipItem(EquipPositions.Left));
        }

        public int GetBodyWeight()
        {
            return GetItemWeight(_character.Equip.GetEquipItem(EquipPositions.Protective)) +
                   GetItemWeight(_character.Equip.GetEquipItem(EquipPositions.ProtectiveFoot)) +
                   GetItemWeight(_character.Equip.GetEquipItem(EquipPositions.ProtectiveHead)) +
                   GetItemWeight(_character.Equip.GetEquipItem(EquipPositions.Sub)) +
                   GetItemWeight(_character.Equip.GetEquipItem(EquipPositions.Sub2)) +
                   GetItemWeight(_character.Equip.GetEquipItem(EquipPositions.Sub3));
        }

        public List<EffectData> GetHandWeightEffect()
        {
            // Strength 10 allows 50 before penalties.
            var value = _character.GetStatusValue(Statuses.Strength) * 5;
            value -= GetHandWeight();
            return GetHandWeightEffects(value);
        }

        public List<EffectData> GetBodyWeightEffect()
        {
            // Constitution rather than Strength sets the body allowance.
            var value = _character.GetStatusValue(Statuses.Constitution) * 5;
            value -= GetBodyWeight();
            return GetBodyWeightEffects(value);
        }

        private List<EffectData> GetBodyWeightEffects(int weight)
        {
            var effects = new List<EffectData>();
            if (weight < 0)
            {
                var data = new EffectData();
                // The -1 means any overload costs at least one point.
                data.ValueInt = weight/10 - 1;
                data.DependencyStatus = Statuses.Flee;
                effects.Add(data);
            }
            // Tiers start at margins below 0, -10 and -20, and each is based on how far the margin
            // goes past its threshold.
            if (weight < -10)
            {
                var data2 = new EffectData();
                data2.ValueInt = (weight + 10)/20 - 1;
                data2.DependencyStatus = Statuses.Move;
                effects.Add(data2);
            }
            if (weight < -20)
            {
                var data3 = new EffectData();
                data3.ValueInt = (weight + 20)/30 - 1;
                data3.DependencyStatus = Statuses.AP;
                effects.Add(data3);
            }
            return effects;
        }

        /// <summary>
        /// Public, and takes a ready-made margin. A margin of -15 gives Hit -2, because C# division
        /// -15/10 truncates to -1, and Speed -1. A margin of -35 gives Hit -4, Speed -2 and AP -1.
        /// </summary>
        public List<EffectData> GetHandWeightEffects(int weight)
        {
            var effects = new List<EffectData>();
            if (weight < 0)
            {
                var data = new EffectData();
                data.ValueInt = weight/10 - 1;
                data.DependencyStatus = Statuses.Hit;
                effects.Add(data);
            }
            if (weight < -10)
            {
                var data2 = new EffectData();
                data2.ValueInt = (weight + 10)/20 - 1;
                data2.DependencyStatus = Statuses.Speed;
                effects.Add(data2);
            }
            if (weight < -20)
            {
                var data3 = new EffectData();
                data3.ValueInt = (weight + 20)/30 - 1;
                data3.DependencyStatus = Statuses.AP;
                effects.Add(data3);
            }

            return effects;
        }
    }
}
