/*
 * Keeps a per-character overlay of simulated positions on top of the real scene positions, so AI
 * planning can reason about where characters will be after pending moves. It implements
 * ILocationContainer and hands itself to its LocationSelector, which does the shortest-path
 * searches. ApplyMoveEffect is the only writer of the overlay. GetDistance,
 * GetAttendCharactersByLocation and GetLocation read it first and fall back to the scene for
 * characters it has no entry for. Entries are never removed, so a simulated position lasts as long
 * as the simulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Trigger;

using Newtonsoft.Json;

namespace QuestNotesCommon.Model.AI.Creator
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// 行動データをシミュレートするためのキャラクター位置情報管理クラス。
    /// </summary>
    public class LocationSimulator : ILocationContainer
    {
        /// <summary>
        /// 位置を管理するためのディクショナリ。
        /// </summary>
        private Dictionary<string, Location> _locationDictionary;
        private LocationSelector _locationSelector;
        public LocationSelector LocationSelector
        {
            get { return _locationSelector; }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public LocationSimulator()
        {
            _locationDictionary = new Dictionary<string, Location>();
            // The selector is given this instance, so its path searches can consult the simulated
            // positions.
            _locationSelector = new LocationSelector(this);
        }

        /// <summary>
        /// 指定したキャラクターから指定したターゲットまでの距離を取得します。
        /// </summary>
        /// <param name="characterId">キャラクターID。</param>
        /// <param name="target">対象。</param>
        /// <returns>距離。</returns>
        public int GetDistance(string characterId, ITargetHolder target)
        {
            // The scene position is the fallback, replaced by a simulated position when one
            // exists.
            Location start = UserDataManager.Scene.GetCharacters().Find(characterId).Location;
            if (_locationDictionary.ContainsKey(characterId))
            {
                start = _locationDictionary[characterId];
            }

            // The end point is chosen in order of precedence: the target's own location, then its
            // target character's scene position, then that character's simulated position.
            Location end = target.Location;
            Character endCharacter = UserDataManager.Scene.GetCharacters().Find(target.TargetCharacterId);
            if (endCharacter != null)
            {
                end = endCharacter.Location;
            }
            if (!String.IsNullOrEmpty(target.TargetCharacterId) && _locationDictionary.ContainsKey(target.TargetCharacterId))
            {
                end = _locationDictionary[target.TargetCharacterId];
            }

            return start.GetDistance(end);
        }

        /// <summary>
        /// 指定した行動のエフェクトを適用する。
        /// </summary>
        /// <param name="actionData">行動データ。</param>
        public void ApplyMoveEffect(ActionData actionData)
        {
            // Targets are resolved before the move effects run.
            actionData.SetTargetEach(null);
            TriggerContext context = new TriggerContext(UserDataManager.Scene.GetCharacters().Find(actionData.CharacterId)) { ActionData = actionData };
            EffectUtility.RecurrenceTriggeredAction<MoveEffect>(actionData.EffectList, (data, effect) => 
            {
                effect.Run(actionData, null);
                List<Location> path = _locationSelector.GetShortestPath(actionData.Character, actionData.Location, false);
                Location target = path.LastOrDefault();
                // Moves at most ActualValue steps along the path. Example: a 5-step path with
                // ActualValue 2 stops at path[2], while a 2-step path stops at its last entry.
                if (path.Count > data.ActualValue)
                {
                    target = path.Skip(data.ActualValue).First();
                }
                _locationDictionary[actionData.Character.Id] = target;
            }, context);
        }

        /// <summary>
        /// 指定した Location に配置されているキャラクターを取得します。
        /// </summary>
        /// <param name="location">位置。</param>
        /// <returns>キャラクター。</returns>
        public IEnumerable<Character> GetAttendCharactersByLocation(Location location)
        {
            var chars = UserDataManager.Scene.GetCharacters();
            // Characters with simulated positions are matched only by those positions; ids missing
            // from the scene are dropped.
            List<Character> result = _locationDictionary.Where(p => p.Value == location).Select(p => chars.Find(p.Key)).WithoutNull().ToList();
            var others = from c in UserDataManager.Scene.GetCharacters() where !_locationDictionary.ContainsKey(c.Id) select c;
            // Characters without a simulated entry are matched by their scene location, so a
            // character simulated as moved away is not reported at its old spot.
            result.AddRange(others.Where(p => { return p.Location == location; }));
            return result;
        }

        /// <summary>
        /// 指定したキャラクターの位置を取得する。
        /// </summary>
        /// <param name="characterId">キャラクターID。</param>
        /// <returns>位置。</returns>
        public Location? GetLocation(String characterId)
        {
            // A simulated position wins; otherwise the scene supplies the location.
            if (!String.IsNullOrEmpty(characterId) && _locationDictionary.ContainsKey(characterId))
            {
                return _locationDictionary[characterId];
            }
            return UserDataManager.Scene.GetLocation(characterId);
        }
    }
}
