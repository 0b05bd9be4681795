/*
 * Hosts content in a script-driven popup layer and exposes its outcome as a Task. Callers set the
 * options and then call ShowTaskAsync, which injects them into the template and adds the popup to
 * the root control. Once added content loads, Open asks the page script to display it. Close
 * records a result, tells the script to close and detaches the popup. The task completes with that
 * result when the popup unloads.
 */
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.Manager;

namespace QuestNotesClientHtml.View
{
	public class Popup : HtmlControlBase
	{
		private PhoneGapSharpCore.Document.HtmlElement popup;
		private HtmlElement header;
		private HtmlElement container;
        /// <summary>
        /// Shared by all instances and raised by 3 per construction, so each new popup gets a
        /// higher z-index than those made before; the first gets 1100003 and the second 1100006.
        /// The value is never lowered.
        /// </summary>
        private static int _zIndex = 1100000;
        private bool? _popupResult;
        private string _positionTargetId;

        public bool CanCloseByClickedOverlay { get; set; }

        public bool IsVisibleHeader { get; set; }

        public bool HasOverlay { get; set; }

        public bool IsOpened { get; set; }

		public string Title { get; set; }

        public string PositionTargetId
        {
            get { return _positionTargetId; }
            set
            {
                // Setting a target id also switches to ElementId positioning; setting
                // PopupPosition afterwards overrides that.
                PopupPosition = PopupPosition.ElementId;
                _positionTargetId = value;
            }
        }

        public override string BindTargetElementId
        {
            get { return Id + "popup-popup"; }
        }

        public PopupPosition PopupPosition { get; set; }

        public Popup() 
        {
            PopupPosition = PopupPosition.Origin;
            IsVisibleHeader = true;
            HasOverlay = true;
            Title = "";

            _zIndex += 3;
            InjectionDictionary.Add("zindex", _zIndex.ToString());
        }

        protected override void OnAdded(HtmlControlBase control)
        {
            // Every added child opens the popup when it finishes loading.
            control.Loaded += control_Loaded;
            base.OnAdded(control);
        }

        void control_Loaded(object sender, System.EventArgs e)
        {
            Open();
        }

        public event System.EventHandler<System.EventArgs> Opened;

        [ScriptCallable(typeof(ScriptCaller<Popup>))]
        public void OnOpened()
        {
            if (Opened != null)
            {
                Opened(this, new System.EventArgs());
            }
        }

        public event System.EventHandler<System.EventArgs> Closed;

        [ScriptCallable(typeof(ScriptCaller<Popup>))]
        public void OnClosed()
        {
            // A close started from script carries a null result.
            Close();
        }

        public void Close(bool? result = null)
        {
            // Held here and handed to the task when the popup unloads.
            _popupResult = result;
            IsOpened = false;
            Invoke("close");

            // Only a popup that still has a parent is removed and raises Closed, so a second Close
            // does not raise it again.
            if (Parent != null)
            {
                Parent.Remove(this);
                if (Closed != null) Closed(this, new System.EventArgs());
            }
        }

        public void Reposition()
        {
            Invoke("reposition");
        }

        public override void OnUnloaded()
        {
            // Unloading a popup that is still open closes it first, which resets the result to
            // null.
            if (IsOpened)
            {
                Close();
            }

            // TrySetResult leaves an already completed task unchanged, so a repeated unload does
            // not throw.
            if (_taskSource != null) _taskSource.TrySetResult(_popupResult);

            base.OnUnloaded();
        }

        public void Open()
        {
            IsOpened = true;
            // Cursor positioning wins. Otherwise a non-empty PositionTargetId opens beside that
            // element, and an empty one falls back to a plain open, even in ElementId mode.
            if (PopupPosition == PopupPosition.Cursor)
            {
                Invoke("openAtCursor");
            }
            else
            {
                if (string.IsNullOrEmpty(PositionTargetId))
                {
                    Invoke("open");
                }
                else
                {
                    Invoke("openTo", PositionTargetId);
                }
            }
        }

        private TaskCompletionSource<bool?> _taskSource;

        public Task<bool?> ShowTaskAsync()
	    {
            // Title, HasOverlay and CanCloseByClickedOverlay are read here, so they must be set
            // before this call.
            _taskSource = new TaskCompletionSource<bool?>();

            InjectionDictionary.Add("title", Title);
            if (HasOverlay)
            {
                // hasOverlay is injected as "a" or as empty, and canClose as "true" or "false".
                InjectionDictionary.Add("hasOverlay", "a");
            }
            else
            {
                InjectionDictionary.Add("hasOverlay", "");
            }
            
            if(CanCloseByClickedOverlay){
                InjectionDictionary.Add("canClose", "true");
            }else{
                InjectionDictionary.Add("canClose", "false");
            }
            // The returned task finishes only when OnUnloaded runs.
            BindManager.Instance.WebView.RootControl.Add(this);
             
	        return _taskSource.Task;
	    }



	    public override string DefaultContainerId
	    {
	        get
	        {
	            // Without a header, the "popup" element itself serves as the content container.
	            if (IsVisibleHeader == false)
	            {
	                return "popup";
	            }

	            return base.DefaultContainerId;
	        }
	    }

	    public override string SourcePath
		{
            get
            {
                // The header and header-less layouts use separate templates that share the same
                // base path.
                if (IsVisibleHeader)
                {
                    return GetSourcePath() + ".cshtml";
                }
                return GetSourcePath() + "NoHeader.cshtml";
            }
		}

		private void InitializeComponent()
		{
		    popup = FindElement("popup");
	            header = FindElement("header");
	            container = FindElement("container");
		}
	}
}
