/*
 * Log fragment that pairs its text with a link target in Url.
 */
namespace QuestNotesCommon.Model.View.Log
{
  public class LinkFragment : TextFragment
  {
    public string Url { get; set; }
  }
}
