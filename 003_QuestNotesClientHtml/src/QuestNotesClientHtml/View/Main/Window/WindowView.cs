/*
 * Frames a window's content with a title header. It places the window in the main layout's window
 * layer or, when there is no main layout, directly on the web view root. The abstract base finds
 * the frame elements, adds the noFrame and modal CSS classes on Loaded, and on Loading injects
 * ZIndex and Top and sets the frame width. WindowView<T> creates the content T, adds it as a
 * child, copies its Top, WindowWidth and IsPercentWidth once, and uses one shared template path
 * for every T.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// 基底ウィンドウビュー
    /// </summary>
    public abstract class WindowView : HtmlControlBase
    {
        #region 定数

        /// <summary>
        /// 中央を意味するTop値
        /// </summary>
        public const int Center = -1;

        #endregion

        #region フィールド

        /// <summary>
        /// ヘッダースタイル用クラスネーム
        /// </summary>
        private string _headerClassName;

        private HtmlElement divWindowContainer;
        private HtmlElement divWindow;
        private HtmlElement header;
        private HtmlElement divTitle;
        private HtmlElement container;

        #endregion

        #region プロパティ

        /// <summary>
        /// 基底ウィンドウビュー
        /// </summary>
        public WindowView()
        {
            // Only elements are found here and the handlers run later, so properties set between
            // construction and load still take effect.
            this.InitializeComponent();
            this.Loaded += WindowView_Loaded;
            this.Loading += WindowLayoutView_Loading;
        }

        /// <summary>
        /// ページ読み込み時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowView_Loaded(object sender, EventArgs e)
        {
            // IsNoFrame and IsModal are read at load, so they must be set before the window loads
            // to change its CSS classes.
            if (this.IsNoFrame)
            {
                this.divWindowContainer.AddCssClass("noFrame");
            }

            if (this.IsModal)
            {
                this.divWindowContainer.AddCssClass("modal");
            }
        }

        /// <summary>
        /// Top値
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// モーダルフラグ
        /// </summary>
        public bool IsModal { get; set; }

        /// <summary>
        /// 横幅をパーセントで指定するか
        /// </summary>
        public bool IsPercentWidth { get; protected set; }

        /// <summary>
        /// ウィンドウ表示時の横幅
        /// </summary>
        public double WindowWidth { get; protected set; }

        /// <summary>
        /// ZIndex
        /// </summary>
        public int ZIndex { get; set; }

        /// <summary>
        /// ウィンドウの枠なしフラグ
        /// </summary>
        public bool IsNoFrame { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get
            {
                return this.divTitle.Text;
            }
            set
            {
                this.divTitle.Text = value;
            }
        }

        /// <summary>
        /// ロード時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowLayoutView_Loading(object sender, EventArgs e)
        {
            // ZIndex and Top are injected as strings. With ZIndex 1005 and Top -1 (Center) the
            // entries are "1005" and "-1".
            this.InjectionDictionary["zindex"] = this.ZIndex.ToString();
            this.InjectionDictionary["top"] = this.Top.ToString();
            // The same WindowWidth number means a rate or a fixed width depending on
            // IsPercentWidth. A dialog window's 0.7 becomes WidthRate 0.7, while a value such as
            // 600 on the other branch becomes Width 600.
            if (this.IsPercentWidth)
            {
                this.divWindow.WidthRate = this.WindowWidth;
            }
            else
            {
                this.divWindow.Width = this.WindowWidth;
            }
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public void Show()
        {
            // メイン画面がない時(エディタの呼び出し元など)はルートに表示する
            if (UserDataManager.GetLayoutRootView() == null)
            {
                // Added straight to the root, so this window gets no ZIndex from the layout and is
                // not tracked by it.
                BindManager.Instance.WebView.RootControl.Add(this);
                return;
            }
            WindowLayoutView layout = UserDataManager.GetLayoutRootView().WindowLayoutView;
            layout.Show(this);
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            // Close mirrors Show: a window added to the root is removed from its parent, and a
            // layout window goes through the layout.
            if (UserDataManager.GetLayoutRootView() == null)
            {
                this.Parent.Remove(this);
                return;
            }
            WindowLayoutView layout = UserDataManager.GetLayoutRootView().WindowLayoutView;
            layout.Close(this);
        }

        /// <summary>
        /// ヘッダースタイルを設定する
        /// </summary>
        /// <param name="className"></param>
        public void SetHeaderStyle(string className)
        {
            // Remembers the last class name so that repeating it skips the script call. Because
            // the field starts as null, a first call with null does nothing.
            if (this._headerClassName != className)
            {
                this._headerClassName = className;
                this.Invoke("setHeaderStyle", className);
            }
        }

        /// <summary>
        /// 一番上でなければ、高さ調整する
        /// </summary>
        public void AdjustTop()
        {
            this.Invoke("adjustTop");
        }

        /// <summary>
        /// 黒系スタイルに切り替える
        /// </summary>
        public void SetBlackStyle()
        {
            string BlackClass = "black";
            this.container.AddCssClass(BlackClass);
            this.header.AddCssClass(BlackClass);
            this.divWindow.AddCssClass(BlackClass);
        }

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.divWindowContainer = this.FindElement("divWindowContainer");
            this.divWindow = this.FindElement("divWindow");
            this.header = this.FindElement("header");
            this.divTitle = this.FindElement("divTitle");
            this.container = this.FindElement("container");
        }
        #endregion
    }

    /// <summary>
    /// ウィンドウビュー
    /// </summary>
    public class WindowView<T> : WindowView
        where T : WindowViewBase, new()
    {
        #region プロパティ
        
        /// <summary>
        /// ウィンドウビュー
        /// </summary>
        public T WindowContent { get; set; }

        /// <summary>
        /// ウィンドウビュー
        /// </summary>
        public WindowView()
        {
            // Runs after the base constructor, so the frame elements already exist when the
            // content is added.
            this.WindowContent = new T();
            this.Add(this.WindowContent);
            // Copied once: later changes to the content's Top or width do not reach the frame,
            // which uses these copies on Loading.
            this.Top = this.WindowContent.Top;
            this.WindowWidth = this.WindowContent.WindowWidth;
            this.IsPercentWidth = this.WindowContent.IsPercentWidth;
        }

        /// <summary>
        /// ソースパス
        /// </summary>
        public override string SourcePath
        {
            get
            {
                // Uses the runtime type's namespace, so every WindowView<T> loads
                // QuestNotesClientHtml.View.Main.Window.WindowView.cshtml whatever T is.
                return this.GetType().Namespace + ".WindowView.cshtml";
            }
        }

        #endregion
    }
}
