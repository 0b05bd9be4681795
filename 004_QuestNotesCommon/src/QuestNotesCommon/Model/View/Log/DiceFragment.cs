/*
 * Renders a dice roll: Text is computed from DicesData on every read, and assignments are ignored.
 */
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.View.Log
{
  public class DiceFragment : TextFragment
  {
    public IDicesData DicesData { get; set; }

    public override string Text {
      get {
        return DiceExtend.GetDiceText(DicesData);
      }
      set {
      }
    }
  }
}
