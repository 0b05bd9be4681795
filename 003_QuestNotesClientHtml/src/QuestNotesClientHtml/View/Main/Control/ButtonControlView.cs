/*
 * A free button control with a text label and an optional image. Enter and click events reach the
 * base OnEnter and OnClicked only while the layout root view is actually enabled, so input is
 * dropped while the layout is disabled. The Text and ImageUrl setters write straight to the DOM,
 * with no wait for load.
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View.Control;
using PhoneGapSharpCore.Document.Elements;
using System;

namespace QuestNotesClientHtml.View.Main.Control
{
  /// <summary>
  /// フリーボタンコントロール
  /// </summary>
  public class ButtonControlView : ControlViewBase, IButtonControl
  {
    private string _text;

    private Uri _imageUri;

    HtmlElement container;

    HtmlElement button;

    Image image;

    HtmlElement divText;


    #region Constructor

    /// <summary>
    /// The elements must be found before their events can be wired.
    /// </summary>
    public ButtonControlView()
    {
      InitializeComponent();

      button.Clicked += button_Clicked;
      button.Enter += Button_Enter;
    }

    #endregion

    #region Event Handler

    #region Pointer Event Handler

    private void Button_Enter(object sender, HtmlElementEventArgs e)
    {
      if (UserDataManager.GetLayoutRootView().IsActualEnabled)
      {
        OnEnter(e);
      }
    }

    /// <summary>
    /// ポインターリリース時のイベントハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void button_Clicked(object sender, HtmlElementEventArgs e)
    {
      if (UserDataManager.GetLayoutRootView().IsActualEnabled)
      {
        OnClicked(e);
      }
    }

    #endregion

    #endregion


    #region Property

    public string Text
    {
      get
      {
        return _text;
      }
      set
      {
        _text = value;
        this.divText.Text = value;
      }
    }

    public Uri ImageUrl
    {
      get
      {
        return _imageUri;
      }
      set
      {
        _imageUri = value;
        // A null URL is stored, but the image keeps its previous source.
        if (value != null)
        {
          image.Source = value.ToUrlString();
        }
      }

    }
    #endregion

    /// <summary>
    /// The type is always Button; the setter ignores any assigned value.
    /// </summary>
    public override ControlType Type
    {
      get
      {
        return ControlType.Button;
      }
      set
      {; }
    }


    void InitializeComponent()
    {
      container = FindElement("container");
      button = FindElement("button");
      image = FindElement<Image>("image");
      divText = FindElement("divText");
    }
  }
}
