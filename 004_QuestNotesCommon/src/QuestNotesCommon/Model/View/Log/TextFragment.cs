/*
 * Base log fragment with settable Text, which subclasses override to compute it.
 */
namespace QuestNotesCommon.Model.View.Log
{
  public class TextFragment
  {
    public virtual string Text { get; set; }
  }
}
