/*
 * Holds one banner entry: its caption text, image location and link target.
 */
namespace QuestNotesCommon.Model.Advertise
{
    public class AdData
    {
        public string Text { get; set; }
        public string ImageUrl { get; set; }
        public string NavigateUrl { get; set; }
    }
}
