/*
 * Starts a scenario load from a string value, with no return value.
 */
namespace QuestNotesCommon.Model.Service.ScenarioLoader
{
    public interface IScenarioLoaderInvoker
    {
        void Load(string value);
    }
}
