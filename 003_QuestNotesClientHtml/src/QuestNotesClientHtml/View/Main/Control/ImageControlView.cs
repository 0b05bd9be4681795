/*
 * An image control that pushes its source and size onto an inner image element. Height and Width
 * assigned before the control is loaded are kept only on the base. The Loading handler then copies
 * them to the element, while values assigned after load are applied at once. Enter and click reach
 * the base only while the layout root view is actually enabled.
 */
using Newtonsoft.Json;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Utility;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View.Control;
using System;
namespace QuestNotesClientHtml.View.Main.Control
{
  /// <summary>
  /// イメージコントロール
  /// </summary>
  public class ImageControlView : ControlViewBase, IImageControl
  {
    private Uri _imaageUrl;

    HtmlElement container;

    HtmlElement image;


    #region Property

    public Uri ImageUrl
    {
      get
      {
        return _imaageUrl;
      }
      set
      {
        _imaageUrl = value;
        // Writes the src attribute directly, so the new image takes effect right away.
        image.Attributes["src"] = value.ToUrlString();
      }

    }

    public override double? Height
    {
      get
      {
        return base.Height;
      }
      set
      {
        base.Height = value;
        // A null value updates the base but leaves the element's current height untouched.
        if (IsLoaded && value != null)
        {
          image.Height = value.Value;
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
          image.Width = value.Value;
        }
      }
    }


    #endregion

    /// <summary>
    /// The type is always Image; the setter ignores any assigned value.
    /// </summary>
    public override ControlType Type
    {
      get
      {
        return ControlType.Image;
      }
      set
      {; }
    }

    /// <summary>
    /// Derived from the stored Uri each time it is read; there is no separate field behind it.
    /// </summary>
    public string Source
    {
      get
      {
        return _imaageUrl.ToUrlString();
      }
    }

    #region Constructor

    public ImageControlView()
    {
      InitializeComponent();
      image.Clicked += image_Clicked;
      image.Enter += Image_TouchEnter;
      // Size is applied on Loading, before Loaded, so the element has its size when it first
      // appears.
      Loading += ImageControlView_Loading;
    }

    #endregion

    #region Event handler

    private void Image_TouchEnter(object sender, HtmlElementEventArgs e)
    {
      if (UserDataManager.GetLayoutRootView().IsActualEnabled)
      {
        OnEnter(e);
      }
    }

    /// <summary>
    /// Copies only non-null sizes, so an unset dimension keeps the element's own default.
    /// </summary>
    private void ImageControlView_Loading(object sender, EventArgs e)
    {
      if (Height != null)
      {
        image.Height = Height.Value;
      }
      if (Width != null)
      {
        image.Width = Width.Value;
      }
    }

    #region Touch Event Handler

    /// <summary>
    /// コントロールタップ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void image_Clicked(object sender, HtmlElementEventArgs e)
    {
      if (UserDataManager.GetLayoutRootView().IsActualEnabled)
      {
        OnClicked(e);
      }
    }

    #endregion
    #endregion

    void InitializeComponent()
    {
      container = FindElement("container");
      image = FindElement("image");
    }
  }
}
