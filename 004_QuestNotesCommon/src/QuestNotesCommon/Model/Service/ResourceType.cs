/*
 * Resource categories. Image is an alias of Picture, value 0.
 */
namespace QuestNotesCommon.Model.Service
{
    public enum ResourceType
    {
        Picture,
        Sound,
        Other,
        Board,
        Face,
        Image = Picture
    }
}
