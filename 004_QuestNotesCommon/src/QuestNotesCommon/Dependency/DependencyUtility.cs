/*
 * Holds one static context for the whole process. GetContext returns it cast to T, or null when it
 * is not a T.
 */
namespace QuestNotesCommon.Dependency
{
    public static class DependencyUtility
    {
        public static IDependencyContext Current;


        public static T GetContext<T>()
            where T : class,IDependencyContext
        {
            return Current as T;
        }
    }
}
