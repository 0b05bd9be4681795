/*
 * Shows a stamp: Text is a bracketed label with the StampId, and Url points to its image.
 */
namespace QuestNotesCommon.Model.View.Log
{
  public class StampFragment : TextFragment
  {
    public string StampId { get; set; }

    public string Url {
      get {
        // Builds a fixed base address, then "/ClientBin/stamp/", then StampId and ".png".
        return string.Format("{0}/ClientBin/stamp/{1}.png", "https://www.notes-service.example", StampId);
      }
    }

    public override string Text {
      get {
        return string.Format("[スタンプ:{0}]", StampId);
      }
      set {
      }
    }
  }
}
