/*
 * Plain container for level, SyncTo, class type and role search criteria.
 */
namespace QuestNotesCommon.ViewModel
{
    public class CharacterSearchQuery
    {
        public int Level { get; set; }
        public int SyncTo { get; set; }
        public string ClassType { get; set; }
        public string Role { get; set; }
    }
}
