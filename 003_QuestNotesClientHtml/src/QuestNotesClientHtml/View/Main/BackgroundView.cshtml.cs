/*
 * Full-screen background layer sized to the screen height; SetBackgroundImage converts a file path
 * into a secure URL and passes it to the page script's "setBackgroundImage".
 */
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main
{
  public class BackgroundView : HtmlControlBase
  {
    private HtmlElement backgroundLayer;
    private HtmlElement backgroundImage;
    private HtmlElement backgroundMask;

    public BackgroundView()
    {
      this.Height = Screen.Height;
      this.InitializeComponent();
    }

    public Task<bool> SetBackgroundImage(string filePath)
    {
      var imageUrl = UriUtility.ToSecureUrl(filePath);
      this.Invoke("setBackgroundImage", imageUrl);
      // Resolves to true at once and does not wait for the image to load.
      return TaskUtility.True;
    }

    private void InitializeComponent()
    {
      this.backgroundLayer = this.FindElement("backgroundLayer");
      this.backgroundImage = this.FindElement("backgroundImage");
      this.backgroundMask = this.FindElement("backgroundMask");
    }
  }
}
