/*
 * Keeps a stack of panels under panelRoot; _showingPanels lists panels opened here. Open pushes a
 * panel and Replace makes it the only entry; a control not yet in Controls is added and
 * initialised on its Loaded event. Close and pop commands go out through Invoke, and the
 * ScriptCallable OnPanelPoped handles a panel leaving by id. It raises PanelClosed when the list
 * empties.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View
{
    public class PanelContainer : HtmlControlBase
    {
        private static PanelContainer _instance;
        public static PanelContainer Instance { get { return _instance; } }
        #region ApplicationControl

        private HtmlElement panelRoot;
        private List<HtmlControlBase> _showingPanels = new List<HtmlControlBase>();
        private HashSet<HtmlControlBase> _removingPanels = new HashSet<HtmlControlBase>();

        public PanelContainer()
        {
            InitializeComponent();
            // Instance therefore points to the most recently constructed container, or null before
            // any.
            _instance = this;
        }

        /// <summary>
        /// Close終了時に発生します。
        /// </summary>
        public event EventHandler<HtmlElementEventArgs> PanelClosed;
        protected void OnPanelClosed()
        {
            if (PanelClosed != null)
                PanelClosed(this, new HtmlElementEventArgs());
        }

        public event EventHandler<EventArgs<HtmlControlBase>> PanelPoped;

        [ScriptCallable(typeof(ScriptCaller<PanelContainer, string>))]
        public void OnPanelPoped(string id) {
            TaskContext.RunOnContext(() => {
                // First throws if no control has the given id.
                var control = Controls.Where(p => p.Id == id).First();
                var widget = control as ITemporaryPanel;
                if (widget != null) {
                    Remove(control);
                }
                var panel = control as IPanel;
                if (panel != null)
                    panel.OnClosed();
                // Entries added by RemovePanel are consumed here, so the flag does not outlive the
                // pop.
                if (_removingPanels.Contains(control)) {
                    _removingPanels.Remove(control);
                    Remove(control);
                }
                if (PanelPoped != null)
                    PanelPoped(this, new EventArgs<HtmlControlBase>(control));

                lock (_showingPanels) {
                    _showingPanels.Remove(control);
                    if (_showingPanels.Count == 0)
                        OnPanelClosed();
                }
            });
        }

        public void RemovePanel(HtmlControlBase panel) {
            _removingPanels.Add(panel);
            Close(panel);
        }

        /// <summary>
        /// With nothing showing, PanelClosed is raised at once instead of sending closeAll.
        /// </summary>
        public void Close() {
            if (_showingPanels.Count == 0) {
                OnPanelClosed();
            }
            else
                Invoke("closeAll");
        }

        public void Close(HtmlControlBase control)
        {
            // Controls not in this container are ignored; the id is sent with a leading #.
            if (Controls.Contains(control))
                Invoke("close", "#" + control.Id);
        }

        public void Pop()
        {
            Invoke("pop");
        }

        public Task Replace(HtmlControlBase control) {
            // When control is already the only showing panel, replace is resent and the list is
            // left as is.
            if (_showingPanels.Contains(control) && _showingPanels.Count == 1) {
                Invoke("replace", "#" + control.Id);
                return TaskUtility.True;
            }

            // Otherwise the list is reset to this control alone, e.g. [A, B] becomes [C].
            _showingPanels.Clear();
            _showingPanels.Add(control);
            if (!Controls.Contains(control)) {
                var task = new TaskCompletionSource<bool>();
                // The IsCompleted guard makes a repeated Loaded a no-op; SetResult would throw on
                // a second call.
                control.Loaded += (s, e) => {
                    if (task.Task.IsCompleted)
                        return;
                    // The final initPanel argument is true here and false in Open.
                    Invoke("initPanel", "#" + control.Id, true);
                    OnShowed(control);
                    task.SetResult(true);
                };
                Add(control, panelRoot);
                return task.Task;
            }
            else {
                Invoke("replace", "#" + control.Id);
                OnShowed(control);
                return TaskUtility.True;
            }
        }

        private void OnShowed(HtmlControlBase control) {
            var panel = control as IPanel;
            if (panel != null)
                panel.OnShowed();
        }

        public void Open(HtmlControlBase control)
        {
            // Opening a panel already listed does nothing, so the list never holds duplicates.
            if (_showingPanels.Contains(control))
                return;
            _showingPanels.Add(control);

            if (!Controls.Contains(control))
            { 
                // Declared first so the handler can unsubscribe itself, running initPanel and
                // OnShowed only on the first Loaded.
                EventHandler<EventArgs> onLoaded = null;
                onLoaded = (s, e) => {
                    control.Loaded -= onLoaded;
                    Invoke("initPanel", "#" + control.Id, false);
                    OnShowed(control);
                };
                control.Loaded += onLoaded;
                Add(control, panelRoot);
            }
            else {
                Invoke("push", "#" + control.Id);
                OnShowed(control);
            }
        }

        /// <summary>
        /// Viewコンポーネントの初期化
        /// </summary>
        private void InitializeComponent()
        {
            panelRoot = FindElement("panelRoot");
        }
        #endregion
    }
}
