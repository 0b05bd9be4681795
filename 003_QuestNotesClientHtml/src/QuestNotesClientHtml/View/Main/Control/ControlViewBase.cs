/*
 * Base for controls placed by a scenario. It keeps position, depth and opacity in fields and
 * pushes them into the root element's CSS through jQuery calls on the script invoker. Each setter
 * stores its value and calls UpdateStyle, which does nothing until the control is loaded. The
 * Loaded handler then applies the stored values once, so values set earlier are not lost. The
 * IControl width, height and opacity views map the nullable base properties to defaults of 0, 0
 * and 1.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Command;
using QuestNotesCommon.View.Control;
using System;

namespace QuestNotesClientHtml.View.Main.Control
{
  /// <summary>
  /// シナリオから配置されるコントロールの基底クラス
  /// </summary>
  public abstract class ControlViewBase : HtmlControlBase, IControl
  {
    private double _locationX;

    private double _locationY;

    private int _depth;

    #region Event

    /// <summary>
    /// クリックされた時
    /// </summary>
    public event EventHandler<EventArgs> Clicked;

    /// <summary>
    /// ポインターが入った時
    /// </summary>
    public event EventHandler<EventArgs> Enter;

    protected virtual void OnClicked(EventArgs e)
    {
      if (Clicked != null)
      {
        Clicked(this, e);
      }
    }

    protected virtual void OnEnter(EventArgs e)
    {
      if (Enter != null)
      {
        Enter(this, e);
      }
    }

    #endregion

    #region Property

    /// <summary>
    /// 座標の X
    /// </summary>
    public double LocationX
    {
      get
      {
        return _locationX;
      }
      set
      {
        _locationX = value;
        UpdateStyle();
      }
    }

    /// <summary>
    /// 座標の Y
    /// </summary>
    public double LocationY
    {
      get
      {
        return _locationY;
      }
      set
      {
        _locationY = value;
        UpdateStyle();
      }
    }

    /// <summary>
    /// 深度
    /// </summary>
    public int Depth
    {
      get
      {
        return _depth;
      }
      set
      {
        _depth = value;
        UpdateStyle();
      }
    }

    /// <summary>
    /// クリック時処理命令
    /// </summary>
    public ControlCommandBase Command { get; set; }

    /// <summary>
    /// 表示されているか
    /// </summary>
    public bool IsVisible
    {
      get
      {
        return Visibility == Visibility.Visible;
      }
      set
      {
        Visibility = VisibilityUtility.ToVisible(value);
      }
    }

    /// <summary>
    /// コントロールの種類
    /// </summary>
    public abstract ControlType Type { get; set; }

    /// <summary>
    /// Explicit IControl members expose the nullable base sizes as plain doubles, so an unset Width
    /// or Height reads as 0.
    /// </summary>
    double IControl.Width
    {
      get
      {
        return Width ?? 0;
      }
      set
      {
        Width = value;
      }
    }

    double IControl.Height
    {
      get
      {
        return Height ?? 0;
      }
      set
      {
        Height = value;
      }
    }

    /// <summary>
    /// Unlike Width and Height, setting opacity through IControl also reapplies the style, because
    /// UpdateStyle writes opacity to CSS.
    /// </summary>
    double IControl.Opacity
    {
      get
      {
        return Opacity ?? 1;
      }
      set
      {
        Opacity = value;
        UpdateStyle();
      }
    }

    #endregion

    #region Constructor

    protected ControlViewBase()
    {
      Loaded += ControlViewBase_Loaded;
    }

    #endregion

    private void ControlViewBase_Loaded(object sender, EventArgs e)
    {
      UpdateStyle();
    }

    /// <summary>
    /// 座標・深度・不透明度をルート要素のスタイルに反映する(ロード前はロード時に反映する)
    /// </summary>
    private void UpdateStyle()
    {
      if (!IsLoaded)
      {
        return;
      }

      // Builds a jQuery css setter bound to this element's id and calls it once per property.
      // Position is forced to absolute so that left and top place the element.
      var script = string.Format("$('#{0}').css", Id);
      BindManager.Instance.ScriptInvoker.Invoke(script, "position", "absolute");
      BindManager.Instance.ScriptInvoker.Invoke(script, "left", LocationX.ToPixelText());
      BindManager.Instance.ScriptInvoker.Invoke(script, "top", LocationY.ToPixelText());
      BindManager.Instance.ScriptInvoker.Invoke(script, "z-index", Depth);
      // A null Opacity leaves the CSS opacity untouched rather than writing any value.
      if (Opacity != null)
      {
        BindManager.Instance.ScriptInvoker.Invoke(script, "opacity", Opacity.Value);
      }
    }
  }
}
