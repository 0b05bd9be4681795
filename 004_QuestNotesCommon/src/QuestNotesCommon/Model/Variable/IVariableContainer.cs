/*
 * Stores variables by id as scalar strings or string lists. Each id can be set, set per index,
 * read, tested for existence, deleted or signalled as changed.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Message;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.Model.Variable
{
    public interface IVariableContainer
    {
        VariableType VariableType { get; set; }

        void Delete(string id);

        IList<string> GetCollection(string id);

        string Get(string id);

        bool HasVariable(string id);

        bool HasCollection(string id);

        String Id { get; set; }

        void SetCollection(string id, IList<string> newValue);

        void SetAt(string id, int index, object newValue);
        
        /// <summary>
        /// newValue is an object while Get returns a string. isDisableCollectionCache defaults to
        /// false.
        /// </summary>
        void Set(string id, object newValue, bool isDisableCollectionCache = false);

        void OnChange(string id);
    }
}
