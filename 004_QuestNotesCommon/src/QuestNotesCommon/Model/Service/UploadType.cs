/*
 * Kinds of upload target, with implicit values starting at Character = 0.
 */
namespace QuestNotesCommon.Model.Service
{
    public enum UploadType
    {
        Character,
        CharacterThumb,
        Item,
        ItemThumb,
        Skill,
        SkillThumb,
        Scenario,
        ScenarioThumb,
        Stamp,
        Board,
        Resource,
        ResourceFolder,
        ResourceUpdate,
        Icon,
        Image,
        CustomizeImage
    }
}
