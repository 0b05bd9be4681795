/*
 * Pop-up notification for mail and talk messages. NotifyViewModel raises Added and Removed events;
 * the handlers fill in the title, character name and text, then show or hide the view. Clicking
 * the panel asks the model for details, and the cancel button cancels the notification. Message
 * logs arriving through AddMessageLog are passed to the model as talk notifications, while
 * AddMessage and Save do nothing.
 */
using System;

using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.View;
using QuestNotesCommon.Message;
using QuestNotesCommon.ViewModel;
using QuestNotesCommon.Command;
using QuestNotesCommon.Model.View;
using System.Dynamic;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Log;

namespace QuestNotesClientHtml.View.Main
{
  public class NotifyView : HtmlControlBase, INotifyView
  {
    private HtmlElement container;
    private HtmlElement content;
    private HtmlElement thumbnail;
    private HtmlElement divTitle;
    private HtmlElement divCharacter;
    private HtmlElement divDescription;
    private HtmlElement buttonCancel;

    public NotifyView()
    {
      this.InitializeComponent();
      this.NotifyViewModel = new NotifyViewModel();
      this.NotifyViewModel.Added += this.NotifyViewModel_Added;
      this.NotifyViewModel.Removed += this.NotifyViewModel_Removed;
      this.ViewModel = new LogViewModel(BroadcastType.Notify);

      // 閉じる
      this.buttonCancel.Clicked += this.ButtonCancel_Clicked;
      this.container.Clicked += this.Container_Clicked;

      // Starts hidden and becomes visible only when the model reports an added notification.
      this.Visibility = Visibility.Hidden;
    }

    private void Container_Clicked(object sender, HtmlElementEventArgs e)
    {
      this.NotifyViewModel.ShowDetail();
    }

    private void NotifyViewModel_Removed(object sender, EventArgs e)
    {
      this.Visibility = Visibility.Hidden;
    }

    private void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
    {
      this.NotifyViewModel.Cancel();
    }

    private void NotifyViewModel_Added(object sender, QuestNotesCommon.Extend.EventArgs<NotifySystemMessage> e)
    {
      // Only one of the "mail" or "talk" classes stays on the thumbnail; for any other icon type
      // the previous class and title are left unchanged.
      if (e.Value.NotifyIconType == NotifyIconType.Mail)
      {
        this.thumbnail.RemoveCssClass("talk");
        this.thumbnail.AddCssClass("mail");
        this.divTitle.Text = "メール";
      } 
      else if (e.Value.NotifyIconType == NotifyIconType.Talk)
      {
        this.thumbnail.RemoveCssClass("mail");
        this.thumbnail.AddCssClass("talk");
        this.divTitle.Text = "トーク";
      }

      this.divCharacter.Text = e.Value.Character.Name;
      this.divDescription.Text = e.Value.Content;
      this.Visibility = Visibility.Visible;
    }

    public LogViewModel ViewModel { get; }

    public void AddMessage(string content, IDetailData detailData = null)
    {
    }

    public void AddMessageLog(MessageLog log, bool addHistory)
    {
      // Each log gets a new GUID as its identifier and is always shown with the talk icon, using
      // the fragments' string form as its content.
      this.NotifyViewModel.ShowMessage(Guid.NewGuid().ToString(), NotifyIconType.Talk, log.Character, log.Fragments.ToString(), 0, null);
    }

    public void Save()
    {
    }

    #region NotifyViewModel

    public NotifyViewModel NotifyViewModel { get; }

    #endregion

    private void InitializeComponent()
    {
      this.container = this.FindElement("container");
      this.content = this.FindElement("content");
      this.thumbnail = this.FindElement("thumbnail");
      this.divTitle = this.FindElement("divTitle");
      this.divCharacter = this.FindElement("divCharacter");
      this.divDescription = this.FindElement("divDescription");
      this.buttonCancel = this.FindElement("buttonCancel");
    }
  }
}
