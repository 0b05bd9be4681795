/*
 * Stores each character's scenario-specific state. GetOrLoadAsync fetches a missing entry through
 * the client, while Set stores a value directly without any setup. GetByScenarioId scans the
 * stored entries for one tied to the given scenario.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.DataContainer
{
    //シナリオ参加用キャラクターの、シナリオに対する固有ステータスを表します。
    public class CharacterScenarioContainer : DataContainerBase<QuestNotesCommon.Model.Entity.CharacterScenario>
    {
        public override Task<QuestNotesCommon.Model.Entity.CharacterScenario> GetOrLoadAsync(string id)
        {
            var ret = Get(id);
            if (ret == null)
            {
                return Load(id, () => UserDataManager.QuestNotesClient.GetCharacterScenarioTaskAsync(id));
            }
            return ret.AsTask();
        }

        public override Task<Model.Entity.CharacterScenario> Set(CharacterScenario value)
        {
            Add(value);
            return value.AsTask();
        }

        public CharacterScenario GetCurrentCharacterScenario()
        {
            // ScenarioData is read without a null check, so a scenario must be loaded before this
            // is called.
            return GetByScenarioId(UserDataManager.ScenarioData.Id);
        }

        public CharacterScenario GetByScenarioId(string id)
        {
            lock (DicitonaryLocker)
            {
                // A linear scan under the lock that skips entries with no Scenario and returns the
                // first match, or null if none match.
                return DataDictionary.Select(p => p.Value).Where(p => p.Scenario != null && p.Scenario.Id == id).FirstOrDefault();
            }
        }
    }
}
