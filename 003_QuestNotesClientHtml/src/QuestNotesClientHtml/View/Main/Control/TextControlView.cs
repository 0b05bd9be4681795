/*
 * A text label control. Text, FontSize and Foreground are plain properties that are read once, in
 * the Loaded handler, so changing them after load does not reach the DOM. Height and Width go to
 * the container at once after load, and are applied in Loaded if set before. Enter and click reach
 * the base only while the layout root view is actually enabled.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using QuestNotesClientHtml.Extend;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.View.Control;
using System;

namespace QuestNotesClientHtml.View.Main.Control
{
  /// <summary>
  /// テキストコントロール
  /// </summary>
  public class TextControlView : ControlViewBase, ITextControl
  {
    HtmlElement container;

    #region Property

    /// <summary>
    /// 表示文字列
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// 文字サイズ
    /// </summary>
    public double FontSize { get; set; }

    /// <summary>
    /// 文字色
    /// </summary>
    public Color Foreground { get; set; }

    public override double? Height
    {
      get
      {
        return base.Height;
      }
      set
      {
        base.Height = value;
        // Before load, only the base keeps the value; the Loaded handler applies it later.
        if (IsLoaded && value != null)
        {
          container.Height = value.Value;

        }
      }
    }

    public override double? Width
    {
      get
      {
        return base.Width;
      }
      set
      {
        base.Width = value;
        if (IsLoaded && value != null)
        {
          container.Width = value.Value;
        }
      }
    }

    /// <summary>
    /// The type is always Text; the setter ignores any assigned value.
    /// </summary>
    public override ControlType Type
    {
      get
      {
        return ControlType.Text;
      }
      set
      {; }
    }


    #endregion

    #region Constructor

    public TextControlView()
    {
      InitializeComponent();
      Loaded += TextControlView_Loaded;
      container.Clicked += container_Clicked;
      container.Enter += Container_Enter;
    }

    #endregion

    #region Event Handler

    #region Touch Event

    private void Container_Enter(object sender, HtmlElementEventArgs e)
    {
      if (UserDataManager.GetLayoutRootView().IsActualEnabled)
      {
        OnEnter(e);
      }
    }

    private void container_Clicked(object sender, HtmlElementEventArgs e)
    {
      if (UserDataManager.GetLayoutRootView().IsActualEnabled)
      {
        OnClicked(e);
      }

    }

    #endregion
    /// <summary>
    /// Runs after Height and Width may have been assigned, so it applies whatever sizes are set at
    /// that point.
    /// </summary>
    private void TextControlView_Loaded(object sender, EventArgs e)
    {
      if (Height != null)
      {
        container.Height = Height.Value;
      }
      if (Width != null)
      {
        container.Width = Width.Value;
      }
      this.container.Text = Text;

      // The color comes from ToColorStyle and the size from ToPixelText, both placed into a single
      // inline style string.
      var styleFormat = "color:{0}; font-size:{1};";
      styleFormat = string.Format(styleFormat, Foreground.ToColorStyle(), FontSize.ToPixelText());
      // This replaces the whole style attribute, so any inline style already on the container is
      // overwritten.
      this.container.Attributes["style"] = styleFormat;
    }



    #endregion

    void InitializeComponent()
    {
      container = FindElement("container");
    }
  }
}
