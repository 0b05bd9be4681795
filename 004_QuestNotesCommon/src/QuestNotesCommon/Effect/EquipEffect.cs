/*
 * Empty internal class with no members or behaviour.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Effect
{
    class EquipEffect
    {
    }
}
