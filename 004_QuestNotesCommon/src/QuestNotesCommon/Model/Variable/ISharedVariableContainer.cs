/*
 * Container of shared variables. It can restore or reflect an id's original value and set, read or
 * check that id's lock holder.
 */
namespace QuestNotesCommon.Model.Variable
{
    public interface ISharedVariableContainer : IVariableContainer
    {
        void ReflectOriginal(string id);

        void Restore(string id);

        void SetLocker(string id, string locker);

        string GetLocker(string id);

        bool ValidateLocker(string id, string locker);
    }
}
