/*
 * Base for context menus: before showing, it makes the hosting Popup headerless and overlay-free
 * and lets an outside click close it, and it takes focus once loaded.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;

namespace QuestNotesClientHtml.View
{
    public abstract class ContextMenuBase : PopupView
    {
        public ContextMenuBase() {
            Loaded += ContextMenuBase_Loaded;
        }

        private void ContextMenuBase_Loaded(object sender, System.EventArgs e) {
            Focus();
        }

        protected override void OnShowing()
        {
            // Parent is already the Popup here because PopupView.Show adds this view before
            // calling OnShowing.
            var popup = Parent as Popup;
            popup.HasOverlay = false;
            popup.CanCloseByClickedOverlay = true;
            popup.IsVisibleHeader = false;
            base.OnShowing();
        }
    }
}
