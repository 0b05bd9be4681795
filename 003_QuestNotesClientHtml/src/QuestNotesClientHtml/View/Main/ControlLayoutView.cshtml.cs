/*
 * Layout container that holds the board view among other child controls, both resolved from
 * markup, and can remove everything except the board.
 */
using System.Linq;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Board;

namespace QuestNotesClientHtml.View.Main
{
  public class ControlLayoutView : HtmlControlBase
  {
    private BoardView boardView;
    private HtmlElement container;

    /// <summary>
    /// 盤面ビュー
    /// </summary>
    public BoardView BoardView => this.boardView;

    public ControlLayoutView()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// 盤面以外をクリアする
    /// </summary>
    public void ClearWithoubBoard()
    {
      // ToList copies the filtered controls first, so Remove does not change the collection while
      // it is being enumerated.
      foreach (var control in this.Controls.Where(p => !(p is BoardView)).ToList())
      {
        this.Remove(control);
      }
    }

    private void InitializeComponent()
    {
      this.container = this.FindElement("container");
      this.boardView = this.FindControl<BoardView>("boardView");
    }
  }
}
