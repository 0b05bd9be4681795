/*
 * Error dialog that reuses the base dialog markup with a fixed message and OK buttons, and sends
 * an error report built from Exception once the dialog unloads.
 */
using System;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;

namespace QuestNotesClientHtml.View.Main
{
  public class ErrorDialogView : DialogView
  {
    private readonly ErrorReportViewModel _viewModel;

    public Exception Exception { get; set; }

    /// <summary>
    /// Points at the DialogView template instead of one named after this class, so both dialogs
    /// share the same markup.
    /// </summary>
    public override string SourcePath { get { return typeof(DialogView).Namespace + "." + typeof(DialogView).Name + ".cshtml"; } }

    public ErrorDialogView()
    {
      this._viewModel = new ErrorReportViewModel();

      this.Unloaded += this.ErrorDialogView_Unloaded;

      this.MessageContent = "エラーが発生したため、タイトルに戻ります。ご不便をおかけして申し訳ありません。";
      this.NotifyWindowType = NotifyWindowType.Ok;
      this.NotifyWindowButton = NotifyWindowButton.OkCancel;
    }

    /// <summary>
    /// The report is built from whatever Exception holds at unload time.
    /// </summary>
    private void ErrorDialogView_Unloaded(object sender, EventArgs e)
    {
      // エラー報告
      var report = this._viewModel.Create(this.Exception);
      this._viewModel.Send(report);
    }
  }
}
