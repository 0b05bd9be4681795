/*
 * Computes a level-scaled level for a character relative to the local player's level, and turns
 * the gap between that level and the base level into additions on a RevisionData. ApplyRevision
 * first ranks six core statuses by the character's current values into three pairs. It then adds
 * the full gap to the top pair, half to the next and a third to the last, with HP and SP sharing
 * full and half. Statuses are written by reflection on properties named after the enum values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Character
{
    public class LevelRevision
    {
        private List<Statuses> _priorStatus;
        private List<Statuses> _normalStatus;
        private List<Statuses> _minorStatus;


        /// <summary>
        /// Clamps the local character's actual level into base level plus or minus adjustValue; 0
        /// means no adjustment. With base 20 and the default 10, player level 35 gives 30, 5 gives
        /// 10 and 25 stays 25.
        /// </summary>
        public int GetActualLevel(CharacterBase characterBase, int adjustValue = 10)
        {
            if (!characterBase.CanAdjustLevel)
            {
                return 0;
            }
            var level = UserDataManager.Character.GetActualLevel();
            if (characterBase.Level + adjustValue < level)
            {
                return characterBase.Level + adjustValue;
            }
            else if (level < characterBase.Level - adjustValue)
            {
                return characterBase.Level - adjustValue;
            }
            return level;
        }

        private void SetPriority(Entity.Character character)
        {


            // OrderByDescending is stable, so tied values keep this listed order when split into
            // pairs.
            var orderd = new List<StatusValluePair>()
            {
                new StatusValluePair() {Status = Statuses.Strength,
                    Value = character.GetStatusValue(Statuses.Strength)},
                new StatusValluePair() {Status = Statuses.Intelligence,
                    Value = character.GetStatusValue(Statuses.Intelligence)},
                new StatusValluePair() {Status = Statuses.Agility,
                    Value = character.GetStatusValue(Statuses.Agility)},
                new StatusValluePair() {Status = Statuses.Dexterity,
                    Value = character.GetStatusValue(Statuses.Dexterity)},
                new StatusValluePair() {Status = Statuses.Constitution,
                    Value = character.GetStatusValue(Statuses.Constitution)},
                new StatusValluePair() {Status = Statuses.Sense,
                    Value = character.GetStatusValue(Statuses.Sense)},

            }.OrderByDescending(p => p.Value);

            var statuses = orderd.Select(p => p.Status).ToList();
            _priorStatus = statuses.Take(2).ToList();
            _normalStatus = statuses.Skip(2).Take(2).ToList();
            _minorStatus = statuses.Skip(4).Take(2).ToList();



        }

        public void ApplyRevision(Entity.Character character, RevisionData revisionData)
        {
            // 0 is the value GetActualLevel returns for characters that cannot adjust.
            if (character.ActualLevel == 0) return;
            var pairs = new List<StatusValluePair>();
            SetPriority(character);

            var value = (Math.Abs(character.ActualLevel - character.CharacterBase.Level));
            var polar = character.ActualLevel > character.CharacterBase.Level ? 1 : -1;
            // The split is decided from the character's own RevisionData, while changes go to the
            // revisionData argument. The larger of HP and SP receives the full gap, and a tie
            // gives HP the full gap.
            if (character.RevisionData.HP < character.RevisionData.SP)
            {
                ChangeRevisionStatus(revisionData, Statuses.HP, value / 2 * polar);
                ChangeRevisionStatus(revisionData, Statuses.SP, value * polar);
            }
            else
            {
                ChangeRevisionStatus(revisionData, Statuses.HP, value * polar);
                ChangeRevisionStatus(revisionData, Statuses.SP, value / 2 * polar);
            }
            // Integer division truncates toward zero: base 20 with actual 27 gives shares of 7, 3
            // and 2, and actual 15 gives -5, -2 and -1.
            foreach (var status in _priorStatus)
            {
                pairs.Add(new StatusValluePair() { Status = status, Value = value * polar });
            }
            foreach (var status in _normalStatus)
            {
                pairs.Add(new StatusValluePair() { Status = status, Value = value / 2 * polar });
            }
            foreach (var status in _minorStatus)
            {
                pairs.Add(new StatusValluePair() { Status = status, Value = value / 3 * polar });
            }

            foreach (var pair in pairs)
            {
                // Zero shares are skipped, as when the gap is 1 and both half and a third truncate
                // to 0.
                if (pair.Value != 0)
                    ChangeRevisionStatus(revisionData, pair.Status, pair.Value);
            }
        }

        private void ChangeRevisionStatus(RevisionData revisionData, Statuses status, int value)
        {
            var current = ReflectionUtility.GetPropertyValue(revisionData, status.ToString());
            // A null lookup leaves revisionData unchanged; otherwise the property is read as an
            // int and written back with the value added.
            if (current == null) return;
            var v = (int)current;
            ReflectionUtility.SetPropertyValue(revisionData, status.ToString(), v + value);
        }

        #region Nested type: StatusValluePair


        private class StatusValluePair
        {
            public Statuses Status { get; set; }
            public int Value { get; set; }
        }

        #endregion
    }
}
