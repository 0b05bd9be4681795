/*
 * A variable shared between users, carrying a lock holder, last update time and original value.
 */
using System;

namespace QuestNotesCommon.Model.Variable
{
    public interface ISharedVariable : IVariable
    {
        string Locker { get; set; }

        DateTime LastUpdate { get; set; }

        string OriginalValue { get; set; }
    }
}
