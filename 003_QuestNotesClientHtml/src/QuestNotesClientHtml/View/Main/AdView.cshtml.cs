/*
 * Shows or hides an ad panel by switching its visibility; the "container" element is looked up at
 * construction but not otherwise used.
 */
using PhoneGapSharpCore.Document;
using QuestNotesCommon.View;

namespace QuestNotesClientHtml.View.Main
{
  public class AdView : HtmlControlBase, IAdView
  {
    private HtmlElement container;

    public AdView()
    {
      this.InitializeComponent();
    }

    public void Open()
    {
      this.Visibility = Visibility.Visible;
    }

    public void Close()
    {
      this.Visibility = Visibility.Hidden;
    }

    private void InitializeComponent()
    {
      this.container = this.FindElement("container");
    }
  }
}
