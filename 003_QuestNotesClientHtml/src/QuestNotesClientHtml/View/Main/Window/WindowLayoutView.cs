/*
 * Holds every window in one layer and keeps that layer visible only while at least one of its
 * windows is visible. Up front it creates a message window and a check window as permanent, hidden
 * members. Windows added later by Show are stacked on top with an increasing ZIndex and are also
 * tracked as temporary, so ClearWindow can close them all while the permanent two remain. Each
 * visibility change re-checks whether the layer should show.
 */
using PhoneGapSharpCore.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesClientHtml.View.Main.Window.Check;
using QuestNotesClientHtml.View.Main.Window.Message;

namespace QuestNotesClientHtml.View.Main.Window
{
    /// <summary>
    /// ウィンドウレイアウトビュー
    /// </summary>
    public class WindowLayoutView : HtmlControlBase
    {
        #region フィールド

        /// <summary>
        /// 追加時のZIndex開始
        /// </summary>
        private const int StartZIndex = 1000;

        /// <summary>
        /// 一時的なウィンドウリスト
        /// </summary>
        private List<WindowView> _temporaryWindowList = new List<WindowView>();

        /// <summary>
        /// ウィンドウリスト
        /// </summary>
        private List<WindowView> _windowList = new List<WindowView>();

        private HtmlElement container;
        #endregion

        #region メソッド

        /// <summary>
        /// ウィンドウレイアウトビュー
        /// </summary>
        public WindowLayoutView()
        {
            this.InitializeComponent();

            var messageWindowView = new WindowView<MessageWindowView>();
            _windowList.Add(messageWindowView);

            var checkWindowView = new WindowView<CheckWindowView>();
            _windowList.Add(checkWindowView);

            foreach (var window in _windowList)
            {
                // Hidden from the start and watched, so showing either window later makes the
                // layer visible.
                window.Visibility = Visibility.Hidden;
                window.VisibilityChanged += this.view_VisibilityChanged;
                this.Add(window);
            }

            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// ウィンドウの表示不表示が切り替えられた際
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void view_VisibilityChanged(object sender, EventArgs e)
        {
            this.CheckLayoutVisible();
        }

        /// <summary>
        /// レイアウトの表示可能かをチェックする
        /// </summary>
        private void CheckLayoutVisible()
        {
            // All returns true for an empty list, so the layer also hides when no windows are
            // left.
            if (this._windowList.All(p => p.Visibility == Visibility.Hidden))
            {
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 指定の条件に合致したビューがあるか
        /// </summary>
        /// <typeparam name="TWindow"></typeparam>
        public bool HasWindow<TWindow>(Predicate<WindowView<TWindow>> predicate)
            where TWindow : WindowViewBase, new()
        {
            // Matches on the content type as well as the predicate, so a window holding another
            // content type never counts.
            if (this._windowList.OfType<WindowView<TWindow>>().Where(p => predicate(p)).Any())
            {
                return true;
            }

            if (this._temporaryWindowList.OfType<WindowView<TWindow>>().Where(p => predicate(p)).Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ウィンドウを表示する
        /// </summary>
        /// <param name="view"></param>
        public void Show(WindowView view)
        {
            view.VisibilityChanged += this.view_VisibilityChanged;

            // A window that is already visible shows the layer at once; otherwise its
            // VisibilityChanged subscription does so later.
            if (view.Visibility == PhoneGapSharpCore.Document.Visibility.Visible)
            {
                this.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
            }

            int zindex = StartZIndex;
            if (this._windowList.Any())
            {
                // A new window goes one above the current highest. With a highest ZIndex of 1004
                // in the list the new window gets 1005, so later windows stack above earlier ones.
                zindex = this._windowList.Max(p => p.ZIndex) + 1;
            }

            view.ZIndex = zindex;

            this._windowList.Add(view);
            this._temporaryWindowList.Add(view);

            this.Add(view);
        }

        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        public void Close(WindowView view)
        {
            // List.Remove does nothing when the window is absent, so the second call for the same
            // window leaves both lists unchanged.
            this._temporaryWindowList.Remove(view);
            this._windowList.Remove(view);
            this.Remove(view);

            this.CheckLayoutVisible();
        }

        /// <summary>
        /// 一時的なウィンドウを全て閉じる
        /// </summary>
        public void ClearWindow()
        {
            // Close removes entries from _temporaryWindowList, so the loop iterates a copy instead
            // of the list being changed.
            var viewList = this._temporaryWindowList.ToList();
            foreach (var view in viewList)
            {
                this.Close(view);
            }
        }

        /// <summary>
        /// コントロールを取得する
        /// </summary>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
        }
        #endregion
    }
}
