/*
 * Creates a new loader of type T for each call and starts loading with the given value.
 */
namespace QuestNotesCommon.Model.Service.ScenarioLoader
{
    public class ScenarioLoaderInvoker<T> : IScenarioLoaderInvoker
        where T : ScenarioLoaderBase, new()
    {
        public void Load(string value)
        {
            var scenarioLoader = new T();
            scenarioLoader.Load(value);
        }
    }
}
