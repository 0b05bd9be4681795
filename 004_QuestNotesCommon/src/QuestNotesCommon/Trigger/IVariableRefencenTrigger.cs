/*
 * A trigger that pairs a string Value, which may be held in a variable, with a VariableSetterBase
 * reference.
 */
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Variable;
using System;

namespace QuestNotesCommon.Trigger
{
    public interface IVariableRefencenTrigger
    {
        VariableProperty<String> Value { get; set; }

        VariableSetterBase Reference { get; set; }
    }
}
