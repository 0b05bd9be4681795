/*
 * A single named variable with a string Value, a declaration and a private id. It raises
 * ValueChanged and PropertyChanged.
 */
using QuestNotesCommon.Interface;
using System;
using System.ComponentModel;

namespace QuestNotesCommon.Model.Variable
{
    public interface IVariable : IEntity, ISerializedCloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// OnValueChanged is public, so callers can raise ValueChanged directly.
        /// </summary>
        event EventHandler ValueChanged;

        void OnValueChanged();

        string Value { get; set; }

        VariableDeclare Declare { get; set; }

        String PrivateId { get; }
    }
}
