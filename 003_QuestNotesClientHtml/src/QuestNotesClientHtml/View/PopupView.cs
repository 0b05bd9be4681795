/*
 * Base for views hosted in a Popup. Each Show variant creates a new Popup, placed at the cursor or
 * at a target element id where asked. Show(Popup) then copies Title, adds this view, calls the
 * OnShowing hook and returns the popup's ShowTaskAsync task. Close passes its result to the parent
 * Popup.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View
{
    public class PopupView : HtmlControlBase
    {
        #region Constructor
        public string Title { get; set; }
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public PopupView()
        {
            Title = "";
        }
        #endregion

        #region Method
        public Popup Popup { get { return Parent as Popup; } }
        /// <summary>
        /// Runs after the view is added, so overrides can configure Parent as a Popup.
        /// </summary>
        protected virtual void OnShowing() { }

        public Task<bool?> ShowAtCursorLocation() {
            var popup = new Popup();
            popup.PopupPosition = PopupPosition.Cursor;
            return Show(popup);
        }

        private Task<bool?> Show(Popup popup) {
            popup.Title = Title;
            popup.Add(this);
            OnShowing();
            return popup.ShowTaskAsync();
        }

        public new Task<bool?> Show()
        {
            var popup = new Popup();
            return Show(popup);
        }

        public Task<bool?> ShowAt(string targetId) {
            var popup = new Popup();
            popup.PositionTargetId = targetId;
            return Show(popup);
        }

        public void Close(bool result) {
            (Parent as Popup).Close(result);
        }
        #endregion
    }
}
