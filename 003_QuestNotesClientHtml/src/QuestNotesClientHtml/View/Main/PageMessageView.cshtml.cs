/*
 * Paged message display: Refresh creates a MessageViewModel and shows its first chunk. Each click
 * on the page appends the next chunk until none remain, then the view disables itself and tells
 * the command consumer to go on. Several IMessageViewer members have empty bodies here.
 */
using PhoneGapSharpCore.Document;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;
using QuestNotesCommon.Command;
using QuestNotesCommon.Message;

namespace QuestNotesClientHtml.View.Main
{
  public class PageMessageView: HtmlControlBase, IMessageViewer
  {
    private MessageViewModel _viewModel;
    private HtmlElement container;
    private HtmlElement content;

    public PageMessageView()
    {
      this.InitializeComponent();
      // ページクリック時
      this.container.Clicked += this.container_Clicked;
    }

    private void container_Clicked(object sender, HtmlElementEventArgs e)
    {
      // _viewModel is set only by Refresh, so a click before Refresh would find it unset.
      string nextText = _viewModel.GetNextChunk(true);
      if (nextText != null)
      {
        this.content.Text += nextText;
      }
      else
      {
        this.IsEnabled = false;
        this.MessageCommandConsumer.GoNext();
      }
    }

    public void Break()
    {
      _viewModel.ReadToEnd();
    }

    public bool IsEnabled { get; set; }

    public IMessageCommandConsumer MessageCommandConsumer { get; set; }


    public string GetInputValue()
    {
      return null;
    }

    public void OnChangedProcessMode(string textAmount)
    {
    }

    public string GetCurrentText()
    {
      // Reads the text of the whole container, not just the content element.
      return this.container.Text;
    }

    public void Refresh()
    {
      // Each Refresh replaces the view model, so chunking starts over instead of continuing.
      _viewModel = new MessageViewModel(this.MessageCommandConsumer, this);
      this.IsEnabled = true;
      this.content.Text = _viewModel.GetNextChunk(true);
      this.Visibility = Visibility.Visible;
    }

    public void EnableNextButton()
    {
    }

    public void StopAutoTimer()
    {
    }

    public void StartAutoTimer(int spanTime)
    {
    }

    private void InitializeComponent()
    {
      this.container = this.FindElement("container");
      this.content = this.FindElement("content");
    }
  }
}
