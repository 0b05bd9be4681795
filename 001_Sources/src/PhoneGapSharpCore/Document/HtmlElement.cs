/*
 * Represents one element of a control's page and mirrors it to the page by emitting jQuery-style
 * script through BindManager.Instance.ScriptInvoker, selecting it by "#" plus the parent's Id plus
 * this Id. Property writes are sent to the page only once the parent is loaded; before that they
 * are kept in private fields and replayed as script by GetEventHandlerScript. That method also
 * emits one binding script per event that has subscribers at the time it is called. The page calls
 * back into the ScriptCallable On* methods, which raise the matching .NET event through
 * TaskContext while the element is enabled. Parent must be set before almost any member is used,
 * because the id, selector and loaded checks all read it.
 */
using Newtonsoft.Json;
using PhoneGapSharpCore.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace PhoneGapSharpCore.Document
{
    public class HtmlElement
    {
        #region Variable

        /// <summary>
        /// Owning control; its Id prefixes this element's Id in every selector, and its IsLoaded
        /// and IsContainedByRoot decide whether changes go to the page now or are cached.
        /// </summary>
        private HtmlControlBase _parent;

        /// <summary>
        /// Cached values returned by the getters before the parent is loaded and replayed by
        /// AddPropertySetScript; a size of 0 counts as "not set" there.
        /// </summary>
        private string _text;

        private string _html;

        private string _value;

		private double _width;

		private double _widthRate;

        private double _height;

        private Visibility _visibility;

        /// <summary>
        /// JavaScript function literal passed unquoted as the selector argument for touchstart; it
        /// returns {X, Y} from the first changed touch when present, otherwise from the mouse
        /// event's clientX and clientY.
        /// </summary>
        private const string PointerEventArgSelector = @"function(e){ if(e.changedTouches){return {X: e.changedTouches[0].clientX, Y: e.changedTouches[0].clientY};} return {X: e.clientX, Y: e.clientY};}";

        #endregion Variable

        #region Property

        /// <summary>
        /// 画面上に配置した時の要素のID。
        /// 個々のコントロール内で一意であればよい
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 格納されている親要素
        /// </summary>
        public HtmlControlBase Parent
        {
            get { return _parent; }
            set
            {
                // The field is stored before OnSetParent runs, so overrides of the hook can
                // already use Parent and the selector helpers.
                _parent = value;
                OnSetParent();
            }
        }

        /// <summary>
        /// 画面全体で見たときの一意のID
        /// </summary>
        public string GlobalId
        {
            get
            {
                // Plain concatenation with no separator, e.g. Parent.Id "page1" and Id "ok" give
                // "page1ok"; throws if Parent is null.
                return this.Parent.Id + this.Id;
            }
        }

        #endregion Property

        #region UserEvent

        /// <summary>
        /// Called after every assignment to Parent, including reassigning the same value or null.
        /// </summary>
        protected virtual void OnSetParent() { }

        public event EventHandler<HtmlElementEventArgs> Clicked;

        public event EventHandler<PointerElementEventArgs> TouchStarted;

        public event EventHandler<HtmlElementEventArgs> TouchEnded;

        public event EventHandler<HtmlElementEventArgs> DoubleClicked;

        public event EventHandler<HtmlElementEventArgs> Holded;

        public event EventHandler<HtmlElementEventArgs> SwipedLeft;

        public event EventHandler<HtmlElementEventArgs> SwipedRight;

        public event EventHandler<HtmlElementEventArgs> SwipedUp;

        public event EventHandler<HtmlElementEventArgs> SwipedDown;

        public event EventHandler<HtmlElementEventArgs> Focused;

        public event EventHandler<HtmlElementEventArgs> Blured;

        public event EventHandler<HtmlElementEventArgs> Enter;

        #endregion UserEvent

        /// <summary>
        /// Defaults to enabled, so AddPropertySetScript only ever emits the disabled state.
        /// </summary>
        private bool _isEnabled = true;

        public HtmlAttributeCollection Attributes { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Returning on an unchanged value avoids sending a redundant enable or disable
                // call to the page.
                if (_isEnabled == value)
                {
                    return;
                }

                _isEnabled = value;
                // The script call needs both an attached parent and a subclass-provided
                // ScriptName; otherwise only the flag changes and the disabled state is sent later
                // by AddPropertySetScript.
                if (Parent.IsContainedByRoot() && !string.IsNullOrEmpty(ScriptName))
                {
                    if (value)
                    {
                        // Produces a call such as $('#page1ok').<ScriptName>("enable"), using the
                        // widget name supplied by the subclass.
                        this.InvokeSelectorScript(ScriptName, "enable");
                    }
                    else
                    {
                        this.InvokeSelectorScript(ScriptName, "disable");
                    }
                }
            }
        }

        private bool _isHitTestVisible = true;

        public bool IsHitTestVisible
        {
            get { return _isHitTestVisible; }
            set
            {
                if (_isHitTestVisible == value)
                {
                    return;
                }

                _isHitTestVisible = value;

                // Unlike IsEnabled this needs no ScriptName, since it only toggles the CSS
                // pointer-events property.
                if (Parent.IsContainedByRoot())
                {
                    if (value)
                    {
                        this.InvokeSelectorScript("css", "pointer-events", "auto");
                    }
                    else
                    {
                        this.InvokeSelectorScript("css", "pointer-events", "none");
                    }
                }
            }
        }

        /// <summary>
        /// Null in the base class, which turns enable/disable, refresh and the disabled replay into
        /// no-ops unless a subclass names its script widget.
        /// </summary>
        protected virtual string ScriptName { get { return null; } }

        #region Constructor

        public HtmlElement()
        {
            Attributes = new HtmlAttributeCollection();
            // Back-reference so the attribute collection can reach its owning element.
            Attributes.HtmlElement = this;
        }

        #endregion Constructor

        #region Method
        /// <summary>
        /// Sends the script at once with no IsLoaded check, so it targets whatever element
        /// currently matches the selector.
        /// </summary>
        public void AddCssClass(string className){
            this.InvokeSelectorScript("addClass", className);
        }

        public void RemoveCssClass(string className){
            this.InvokeSelectorScript("removeClass", className);
        }

        /// <summary>
        /// Fire-and-forget form; args are passed to the invoker unchanged, and any result is not
        /// awaited.
        /// </summary>
        protected void InvokeSelectorScript(string invokeScript, params object[] args)
        {
            var script = GetInvokeScript(invokeScript);
            BindManager.Instance.ScriptInvoker.Invoke(script, args);
        }

        protected string GetInvokeScript(string invokeScript)
        {
            // Same id as GetSelectorScript but quoted with single quotes; the member name is
            // appended directly, e.g. "$('#page1ok').val".
            var controlId = Parent.Id + Id;
            return string.Format("$('#{0}').", controlId) + invokeScript;
        }

        /// <summary>
        /// Returns the invoker's task so callers can read a typed result; GetPropertyValue blocks
        /// on it.
        /// </summary>
        protected Task<T> InvokeSelectorScript<T>(string invokeScript, params object[] args)
        {
            return BindManager.Instance.ScriptInvoker.Invoke<T>(GetInvokeScript(invokeScript), args);
        }

        /// <summary>
        /// Before the parent is loaded the cached default is returned without touching the page;
        /// afterwards the call blocks the current thread until the page answers.
        /// </summary>
        protected T GetPropertyValue<T>(T defaultValue, string invokeScript, params object[] args)
        {
            if (!Parent.IsLoaded)
            {
                return defaultValue;
            }

            var result = InvokeSelectorScript<T>(invokeScript, args);
            result.Wait();
            return result.Result;
        }

        /// <summary>
        /// Returns the value so setters can store it in their cache field whether or not the page
        /// was updated; a null value is cached but sends no script.
        /// </summary>
        protected T SetPropertyValue<T>(T value, string invokeScript, params object[] args)
        {
            if (!Parent.IsLoaded)
            {
                return value;
            }

            if (value == null)
            {
                return value;
            }

            // The value goes after the fixed args, e.g. SetPropertyValue(40.0, "height") sends
            // height(40.0), and css-style callers could pass a property name first.
            var list = new List<object>();
            list.AddRange(args);
            list.Add(value);

            InvokeSelectorScript(invokeScript, list.ToArray());
            // Applied after every successful write so a subclass's widget can redraw; it does
            // nothing in the base class because ScriptName is null.
            Refresh();

            return value;
        }

        /// <summary>
        /// Double-quoted variant of the selector used to build literal script text in GetScript and
        /// AddPropertySetScript.
        /// </summary>
        protected string GetSelectorScript()
        {
            var controlId = Parent.Id + Id;
            return string.Format("$(\"#{0}\").", controlId);
        }

        public virtual bool IsRefreshable { get { return true; } }

        public virtual void Refresh()
        {
            if (!string.IsNullOrEmpty(this.ScriptName) && this.IsRefreshable)
            {
                this.InvokeSelectorScript(ScriptName, "refresh");
            }
        }

        public virtual void Focus()
        {
            this.InvokeSelectorScript("focus");
        }

        public virtual void Blur()
        {
            this.InvokeSelectorScript("blur");
        }
        #endregion Method

        #region Property

        public string Text
        {
            // Before load this decodes the cached _text, which was stored unencoded by the setter.
            get { return HtmlUtility.Decode(GetPropertyValue(_text, "text")); }
            set { _text = SetPropertyValue(value, "text"); }
        }

        public string Html
        {
            get { return HtmlUtility.Decode(GetPropertyValue(_html, "html")); }
            set { _html = SetPropertyValue(value, "html"); }
        }

        public string Value
        {
            get { return HtmlUtility.Decode(GetPropertyValue(_value, "val")); }
            // The value is HTML-encoded before being sent and cached, and the getter decodes it,
            // so _value holds the encoded form.
            set { _value = SetPropertyValue(HtmlUtility.Encode(value), "val"); }
        }

		public double Width
        {
			get { return GetPropertyValue(_width, "width"); }
			set { _width = SetPropertyValue(value, "width"); }
		}

		public double WidthRate
		{
			get { return _widthRate; }
			set
			{
				// The rate is turned into percentage text by StyleUtility and sent as jQuery
				// width; Width and its cache are left unchanged.
				var widthText = StyleUtility.ToPercentText(value);
				SetPropertyValue(widthText, "width");
				_widthRate = value;
			}
		}

        public double Height
        {
            get { return GetPropertyValue(_height, "height"); }
            set { _height = SetPropertyValue(value, "height"); }
        }

		public Visibility Visibility
        {
            get { return _visibility; }
			set {
                // Only a real change is applied: a loaded parent toggles the element by its local
                // Id through the parent's changeVisible script, otherwise the style attribute is
                // set so the element renders that way when it is written out.
                if (_visibility != value)
                {
                    _visibility = value;

                    if (this.Parent.IsLoaded)
                    {
                        this.Parent.Invoke("changeVisible", Id, value.ToString().ToLower());
                    }
                    else
                    {
                        this.Attributes["style"] = VisibilityExtend.ToStyleText(value);
                    }
                }
            }
		}
        #endregion Property

        #region Script

        /// <summary>
        /// Only events with subscribers at the time of the call get a binding, so handlers added
        /// afterwards stay unbound until the scripts are generated again. Property replay scripts
        /// follow the bindings.
        /// </summary>
        public virtual IEnumerable<EventStript> GetEventHandlerScript()
        {
            var eventScripts = new List<EventStript>();

            if (Clicked != null)
            {
                eventScripts.Add(GetEventScript(Parent.Id, "click", "OnClicked"));
            }

            if (TouchStarted != null)
            {
                // The only binding that passes PointerEventArgSelector, so the page supplies the
                // pointer position that OnTouchStarted receives as a Point.
                eventScripts.Add(GetEventScript(Parent.Id, "mousedown touchstart", "OnTouchStarted", PointerEventArgSelector));
            }

            if (TouchEnded != null)
            {
                eventScripts.Add(GetEventScript(Parent.Id, "mouseup touchend", "OnTouchEnded"));
            }

            if (DoubleClicked != null)
            {
                eventScripts.Add(GetEventScript(Parent.Id, "dblclick", "OnDoubleClicked"));
            }

            if (Holded != null)
            {
                eventScripts.Add(GetEventScript(Parent.Id, "taphold", "OnHolded"));
            }

            if (Focused != null)
            {
                eventScripts.Add(GetEventScript(Parent.Id, "focus", "OnFocused"));
            }

            if (Blured != null)
            {
                eventScripts.Add(GetEventScript(Parent.Id, "blur", "OnBlured"));
            }

            if (SwipedLeft != null)
            {
                // Swipe directions go through onHammer, a separate helper from the plain on
                // binding used for the other events.
                eventScripts.Add(GetHammerEventScript(Parent.Id, "swipeleft", "OnSwipedLeft"));
            }

            if (SwipedRight != null)
            {
                eventScripts.Add(GetHammerEventScript(Parent.Id, "swiperight", "OnSwipedRight"));
            }

            if (SwipedUp != null)
            {
                eventScripts.Add(GetHammerEventScript(Parent.Id, "swipeup", "OnSwipedUp"));
            }

            if (SwipedDown != null)
            {
                eventScripts.Add(GetHammerEventScript(Parent.Id, "swipedown", "OnSwipedDown"));
            }

            if (Enter != null)
            {
                // Enter is bound to mousemove, so it fires on every pointer move over the element,
                // not once on entry.
                eventScripts.Add(GetEventScript(Parent.Id, "mousemove", "OnEnter"));
            }

            AddPropertySetScript(eventScripts);
            return eventScripts;
        }

        /// <summary>
        /// Replays state cached before load as chained selector calls. A width or height of exactly
        /// 0 is treated as unset and skipped; if both _width and _widthRate are set, both are
        /// emitted and the percentage comes last.
        /// </summary>
        private void AddPropertySetScript(List<EventStript> eventScripts)
        {
            if (!string.IsNullOrEmpty(this.ScriptName) && !this.IsEnabled)
            {
                var item = new EventStript();
                item.EventScript = GetSelectorScript() + this.ScriptName + "({ disabled: true });";
                eventScripts.Add(item);
            }

            if (_height != default(double))
            {
                // Invariant culture keeps the decimal point fixed, e.g. 12.5 always becomes
                // height("12.5") whatever the current culture.
                eventScripts.Add(GetScript(string.Format(CultureInfo.InvariantCulture, "height(\"{0}\")", _height)));
            }

            if (_width != default(double))
            {
                eventScripts.Add(GetScript(string.Format(CultureInfo.InvariantCulture, "width(\"{0}\")", _width)));
            }

            if (_widthRate != default(double))
            {
                eventScripts.Add(GetScript(string.Format("width(\"{0}\")", StyleUtility.ToPercentText(_widthRate))));
            }

            if (!this.IsHitTestVisible)
            {
                eventScripts.Add(GetScript("css(\"pointer-events\", \"none\")"));
            }
        }

        /// <summary>
        /// controlId is written as a bare JavaScript identifier, e.g.
        /// page1.onHammer("ok","swipeleft","OnSwipedLeft"); the method name is the ScriptCallable
        /// member the page calls back.
        /// </summary>
        protected EventStript GetHammerEventScript(string controlId, string eventName, string methodName)
        {
            string scriptTemplate = @"{0}.onHammer(""{1}"",""{2}"",""{3}"");";

            var item = new EventStript();
            item.EventScript = string.Format(scriptTemplate, controlId, this.Id, eventName, methodName);
            return item;
        }

        protected EventStript GetEventScript(string controlId, string eventName, string methodName)
        {
            // Same shape as the hammer template, e.g. page1.on("ok","click","OnClicked"); the
            // element is identified by its local Id, not the global one.
            string scriptTemplate = @"{0}.on(""{1}"",""{2}"",""{3}"");";

            var item = new EventStript();
            item.EventScript = string.Format(scriptTemplate, controlId, this.Id, eventName, methodName);
            return item;
        }

        protected EventStript GetEventScript(string controlId, string eventName, string methodName, string selector)
        {
            // The fifth argument is inserted raw, so selector must be valid JavaScript, such as
            // PointerEventArgSelector.
            string scriptTemplate = @"{0}.on(""{1}"",""{2}"",""{3}"",{4});";

            var item = new EventStript();
            item.EventScript = string.Format(scriptTemplate, controlId, this.Id, eventName, methodName, selector);
            return item;
        }

        protected EventStript GetScript(string scriptMethod)
        {
            var item = new EventStript();
            // Wraps a member call in a full statement, e.g. $("#page1ok").css("pointer-events",
            // "none");
            item.EventScript = string.Format("{0}{1};", GetSelectorScript(), scriptMethod);
            return item;
        }

        #endregion Script

        #region ScriptCalllable

        /// <summary>
        /// Invoked from the page with the position built by PointerEventArgSelector; events are
        /// dropped while disabled, and handlers run through TaskContext.RunOnContext rather than on
        /// the calling thread.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<HtmlElement, Point>))]
        public virtual void OnTouchStarted(Point point)
        {
            if (IsEnabled && TouchStarted != null)
            {
                TaskContext.RunOnContext(() => TouchStarted(this, new PointerElementEventArgs(point)));
            }
        }

        /// <summary>
        /// Each handler below follows the same pattern: it ignores the call while disabled or
        /// unsubscribed and raises the event with empty args on the task context.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnTouchEnded()
        {
            if (IsEnabled && TouchEnded != null)
            {
                TaskContext.RunOnContext(() => TouchEnded(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnClicked()
        {
            if (IsEnabled && Clicked != null)
            {
                TaskContext.RunOnContext(() => Clicked(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnDoubleClicked()
        {
            if (IsEnabled && DoubleClicked != null)
            {
                TaskContext.RunOnContext(() => DoubleClicked(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnFocused()
        {
            if (IsEnabled && Focused != null)
            {
                TaskContext.RunOnContext(() => Focused(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnBlured()
        {
            if (IsEnabled && Blured != null)
            {
                TaskContext.RunOnContext(() => Blured(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnHolded()
        {
            if (IsEnabled && Holded != null)
            {
                TaskContext.RunOnContext(() => Holded(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnSwipedLeft()
        {
            if (IsEnabled && SwipedLeft != null)
            {
                TaskContext.RunOnContext(() => SwipedLeft(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnSwipedUp()
        {
            if (IsEnabled && SwipedUp != null)
            {
                TaskContext.RunOnContext(() => SwipedUp(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnSwipedDown()
        {
            if (IsEnabled && SwipedDown != null)
            {
                TaskContext.RunOnContext(() => SwipedDown(this, new HtmlElementEventArgs()));
            }
        }

        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnSwipedRight()
        {
            if (IsEnabled && SwipedRight != null)
            {
                TaskContext.RunOnContext(() => SwipedRight(this, new HtmlElementEventArgs()));
            }
        }

        /// <summary>
        /// Reached on every mousemove bound by GetEventHandlerScript, so Enter handlers can run
        /// many times during a single pass of the pointer.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<HtmlElement>))]
        public virtual void OnEnter()
        {
            if (IsEnabled && Enter != null)
            {
                TaskContext.RunOnContext(() => Enter(this, new HtmlElementEventArgs()));
            }
        }

        #endregion ScriptCalllable
    }
}
