/*
 * Abstract base for the shop tabs. It gives each tab its own ShopViewModel as the DataContext and
 * its Canceled and Dealed events. Subclasses implement ShowPanel to open their item selector and
 * return it to the cart.
 */
using System;
using QuestNotesClientHtml.Extend;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using PhoneGapSharpCore.Document.Elements;

namespace QuestNotesClientHtml.View.Main.Panel.ShopPanel
{
    public abstract class ShopViewBase
         : HtmlControlBase
    {
        /// <summary>
        /// Opens this tab's selector panel and returns it, so the cart can close it later.
        /// </summary>
        public abstract HtmlControlBase ShowPanel();

        /// <summary>
        /// Null if DataContext is replaced by something other than a ShopViewModel.
        /// </summary>
        public ShopViewModel ViewModel
        {
            get
            {
                return this.DataContext as ShopViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public ShopViewBase()
        {
            // Set before the view model is assigned.
            this.CascadeDataContextEnabled = false;
            this.ViewModel = new ShopViewModel();
        }

        public event EventHandler Canceled;

        protected virtual void OnCanceled(EventArgs e)
        {
            var handler = this.Canceled;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler Dealed;

        protected virtual void OnDealed(EventArgs e)
        {
            var handler = this.Dealed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
