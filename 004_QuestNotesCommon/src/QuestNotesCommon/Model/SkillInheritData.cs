/*
 * Plain data holder for a skill id, a level and a reversed flag, with no behaviour of its own.
 */
using Bridge;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model
{
    [Reflectable(Inherits = true)]
    public class SkillInheritData
    {
        public string SkillId { get; set; }
        public int Level { get; set; }
        public bool IsReversed { get; set; }
    }
}
