/*
 * A reflectable holder for an effect's list of TargetBase targets, plus the IsIncludedObject and
 * IsIncludedObjectKnockouted flags.
 */
using System.Collections.Generic;
using QuestNotesCommon.Target;

namespace QuestNotesCommon.Effect
{
    [Bridge.ReflectableAttribute(Inherits = true)]
    public class TargetData
    {
        public List<TargetBase> Targets { get; set; }

        public bool IsIncludedObject { get; set; }

        public bool IsIncludedObjectKnockouted { get; set; }
    }
}
