/*
 * Loads a scenario from the given URL, with no return value.
 */
namespace QuestNotesCommon.Model.Service.ScenarioLoader
{
    public interface IScenarioLoader
    {
        void Load(string url);
    }
}
