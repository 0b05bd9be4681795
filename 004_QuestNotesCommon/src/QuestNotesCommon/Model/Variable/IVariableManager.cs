/*
 * Routes variable reads and writes by id, scoped by an optional EventInvoker. It covers saving,
 * locking, collections and a VariableMonitor.
 */
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Message;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Variable
{
    public interface IVariableManager
    {
        /// <summary>
        /// Get, Delete, GetVariableType and the collection methods make invoker optional with a
        /// null default. Set, OnChange, Save and SetAndSave require it.
        /// </summary>
        VariableType GetVariableType(string id, EventInvoker invoker = null);

        /// <summary>
        /// type is nullable and defaults to null. Save returns Task&lt;bool&gt;, so callers await
        /// its success flag.
        /// </summary>
        Task<bool> Save(string id, EventInvoker invoker, VariableType? type = null, bool isRequrieContext = false);

        void Delete(string id, EventInvoker invoker = null);

        void SetLocker(string id, string locker);

        String Get(string id, EventInvoker invoker = null);

        void Set(string id, string newValue, EventInvoker invoker);

        void OnChange(string id, EventInvoker invoker);

        /// <summary>
        /// SetAndSave combines a write with a save and returns a Task&lt;bool&gt;, like Save.
        /// </summary>
        Task<bool> SetAndSave(string id, string newValue, EventInvoker invoker);

        bool ValidateLocker(string id, string locker);

        bool HasCollection(string id, EventInvoker invoker = null);

        IList<string> GetCollection(string id, EventInvoker invoker = null);

        void SetAt(string id, int index, object newValue, EventInvoker invoker = null);

        void SetCollection(string id, IList<string> newValue, EventInvoker invoker = null);

        VariableMonitor VariableMonitor { get; }
    }
}
