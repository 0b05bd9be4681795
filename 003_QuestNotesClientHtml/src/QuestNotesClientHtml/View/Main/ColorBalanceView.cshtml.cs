/*
 * Forwards color effects to the page script: ChangeColor sends a CSS color style and a duration to
 * "changeColor", and ClearColor calls "clear".
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Extend;
using QuestNotesCommon.Model.View;

namespace QuestNotesClientHtml.View.Main
{
  public class ColorBalanceView : HtmlControlBase
  {
    private HtmlElement container;

    public ColorBalanceView()
    {
      this.InitializeComponent();
    }

    public void ChangeColor(Color color, int duration)
    {
      this.Invoke("changeColor", color.ToColorStyle(), duration);
    }

    public void ClearColor()
    {
      this.Invoke("clear");
    }

    private void InitializeComponent()
    {
      this.container = this.FindElement("container");
    }
  }
}
