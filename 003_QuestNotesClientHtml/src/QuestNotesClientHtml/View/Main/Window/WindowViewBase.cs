/*
 * The base class for content hosted inside a WindowView. It finds its host by walking up its
 * parents, calls AdjustTop on that host when Loaded fires, and exposes layout values that
 * subclasses supply or override, such as WindowWidth, Top and IsPercentWidth.
 */
namespace QuestNotesClientHtml.View.Main.Window
{
    using global::PhoneGapSharpCore.Document;
    using System;

    public abstract class WindowViewBase : HtmlControlBase
    {
        /// <summary>
        /// Each window sets its own width here, for example 500 for the quest dialogs and 800 for
        /// the search window.
        /// </summary>
        public abstract double WindowWidth { get; }

        public WindowViewBase()
        {
            base.Loaded += new EventHandler<EventArgs>(this.WindowViewBase_Loaded);
        }

        private void WindowViewBase_Loaded(object sender, EventArgs e)
        {
            if (this.Window != null)
            {
                this.Window.AdjustTop();
            }
        }

        public WindowView Window
        {
            get
            {
                // The host is looked up on each access rather than cached.
                return base.FindParent<WindowView>();
            }
        }

        public string Title
        {
            get
            {
                return this.Window.Title;
            }
            set
            {
                // Setting the title is ignored when no host window is found.
                if (this.Window != null)
                {
                    this.Window.Title = value;
                }
            }
        }

        public virtual double Top
        {
            get
            {
                return -1.0;
            }
        }

        public virtual bool IsPercentWidth
        {
            get
            {
                return false;
            }
        }
    }
}
