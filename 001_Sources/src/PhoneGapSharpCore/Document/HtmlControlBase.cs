/*
 * Builds a tree of template-backed screen parts and mirrors it into the web page through
 * BindManager.Instance.ScriptInvoker. A child added to a parent takes the parent's DataContext
 * unless it already has one. Once the parent is loaded, Load reads the embedded .cshtml template
 * and parses it against HtmlElementDictionary. It then sends the markup into the container
 * element, registers with BindManager and binds a StructuralObjectBase DataContext. OnLoaded marks
 * the control loaded and loads any children not yet loaded, so loading flows top-down. Remove
 * reverses this: the page element is dropped and Unload walks the children first, unbinding each
 * one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore.Json;

namespace PhoneGapSharpCore.Document
{
    /// <summary>
    /// HTMLテンプレート(埋め込みリソース SourcePath)を持つ画面部品の基底クラス。
    /// 親に追加され、親がロード済みになった時にテンプレートを解析してWeb側に追加し、DataContextをバインドする。
    /// </summary>
    public class HtmlControlBase
    {
        #region Variable

        /// <summary>
        /// Shared by all controls, so every instance draws its serial from the same generator.
        /// </summary>
        private static IdGenerator _idGenerator = new IdGenerator();

        private object _dataContext;

        private Visibility _visibility;

        /// <summary>
        /// 親のどの要素の中に配置するか(nullの場合は親の DefaultContainerId)
        /// </summary>
        private HtmlElement _containerElement;

        /// <summary>
        /// Children created by FindControl, keyed by the id given there, so repeated calls return
        /// the same instance. Remove drops the entries for a removed child.
        /// </summary>
        private Dictionary<string, HtmlControlBase> _namedControls = new Dictionary<string, HtmlControlBase>();

        #endregion Variable

        #region Property

        /// <summary>
        /// 画面全体で一意のID。テンプレートの要素ID・CSS・スクリプトのオブジェクト名の接頭辞になる
        /// </summary>
        public string Id { get; set; }

        public HtmlControlBase Parent { get; private set; }

        public List<HtmlControlBase> Controls { get; private set; }

        /// <summary>
        /// テンプレートの @key を置き換える値
        /// </summary>
        public Dictionary<string, string> InjectionDictionary { get; private set; }

        public Dictionary<string, HtmlElement> HtmlElementDictionary { get; private set; }

        /// <summary>
        /// テンプレートの data-bind-source でバインドされているパス
        /// </summary>
        public HashSet<string> BindPath { get; private set; }

        public List<string> ElementIds { get; private set; }

        /// <summary>
        /// Handle returned by BindManager.Bind. Non-null means the DataContext is currently bound,
        /// and Bind does nothing until Unbind clears it.
        /// </summary>
        public string BindingId { get; private set; }

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// 親のDataContextを受け継ぐかどうか
        /// </summary>
        public bool CascadeDataContextEnabled { get; set; }

        public virtual double? Height { get; set; }

        public virtual double? Width { get; set; }

        public double? Opacity { get; set; }

        public virtual bool IsStretch
        {
            get { return false; }
        }

        public virtual string BindTargetElementId
        {
            get { return Id; }
        }

        /// <summary>
        /// 要素を指定せずに追加された子コントロールを配置する要素のID
        /// </summary>
        public virtual string DefaultContainerId
        {
            get { return ConstStrings.Container; }
        }

        /// <summary>
        /// テンプレートの埋め込みリソース名
        /// </summary>
        public virtual string SourcePath
        {
            // Example: a control of type MainView in namespace Foo.Views looks for the manifest
            // resource "Foo.Views.MainView.cshtml" in its own type's assembly.
            get { return GetSourcePath() + ".cshtml"; }
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                // Compared by reference, so assigning the same object again does not rebind, does
                // not cascade and does not raise DataContextChanged.
                if (_dataContext == value)
                {
                    return;
                }
                // The old binding is released before the field changes. A new one is made here
                // only when loaded; otherwise Load binds later.
                Unbind();
                var oldValue = _dataContext;
                _dataContext = value;
                if (IsLoaded)
                {
                    Bind();
                }
                // 子が自分で設定したDataContextは上書きしない(受け継いだものだけを差し替える)
                foreach (var control in Controls.Where(p => p.CascadeDataContextEnabled && (p.DataContext == null || p.DataContext == oldValue)).ToList())
                {
                    // Runs recursively through each child's own setter. Example: old A, new B: a
                    // child holding A gets B, while a child holding C keeps C. The candidates are
                    // collected before any child is changed.
                    control.DataContext = value;
                }
                if (DataContextChanged != null)
                {
                    DataContextChanged(this, new EventArgs());
                }
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (_visibility == value)
                {
                    return;
                }
                _visibility = value;
                if (IsLoaded)
                {
                    // The enum name is sent in lower case to the control's changeVisible script
                    // method. Before loading, only the field changes.
                    Invoke("changeVisible", "", value.ToString().ToLower());
                }
                if (VisibilityChanged != null)
                {
                    VisibilityChanged(this, new EventArgs());
                }
            }
        }

        #endregion Property

        #region Event

        public event EventHandler<EventArgs> Loading;

        public event EventHandler<EventArgs> Loaded;

        public event EventHandler<EventArgs> Unloaded;

        public event EventHandler<EventArgs> DataContextChanged;

        public event EventHandler<EventArgs> VisibilityChanged;

        public event EventHandler<EventArgs> LostFocus;

        #endregion Event

        #region Constructor

        public HtmlControlBase()
        {
            // Example: if CreateSerialId returns 7, Id is "c7_", and Invoke then calls script
            // methods named "c7_.method".
            Id = "c" + _idGenerator.CreateSerialId() + "_";
            Controls = new List<HtmlControlBase>();
            InjectionDictionary = new Dictionary<string, string>();
            HtmlElementDictionary = new Dictionary<string, HtmlElement>();
            BindPath = new HashSet<string>();
            ElementIds = new List<string>();
            CascadeDataContextEnabled = true;
        }

        #endregion Constructor

        #region Method

        protected string GetSourcePath()
        {
            return GetType().Namespace + "." + GetType().Name;
        }

        public HtmlElement FindElement(string id)
        {
            return FindElement<HtmlElement>(id);
        }

        /// <summary>
        /// テンプレートの要素を取得する(ロード前でも取得でき、なければ作成する)
        /// </summary>
        public T FindElement<T>(string id) where T : HtmlElement, new()
        {
            HtmlElement element;
            // Only an existing element of type T is returned. An entry of another type is replaced
            // by a new T under the same id.
            if (HtmlElementDictionary.TryGetValue(id, out element) && element is T)
            {
                return (T)element;
            }
            var result = new T { Id = id };
            result.Parent = this;
            // Stored in HtmlElementDictionary, the dictionary the parser receives in Load, so
            // elements fetched before loading are part of it.
            HtmlElementDictionary[id] = result;
            return result;
        }

        /// <summary>
        /// テンプレートの &lt;control id="id"&gt; に配置する子コントロールを取得する(なければ作成して追加する)
        /// </summary>
        public T FindControl<T>(string id) where T : HtmlControlBase, new()
        {
            HtmlControlBase control;
            // Same rule as FindElement: an existing child of another type is replaced in
            // _namedControls by a new T.
            if (_namedControls.TryGetValue(id, out control) && control is T)
            {
                return (T)control;
            }
            var result = new T();
            _namedControls[id] = result;
            // The child goes into the element whose id is ConstStrings.Container followed by the
            // given id. It is loaded at once if this control is already loaded.
            Add(result, FindElement(ConstStrings.Container + id));
            return result;
        }

        public T FindParent<T>() where T : HtmlControlBase
        {
            // Starts at Parent, so the control itself is never returned even if it is a T. Returns
            // null when no ancestor matches.
            for (var item = Parent; item != null; item = item.Parent)
            {
                if (item is T)
                {
                    return (T)item;
                }
            }
            return null;
        }

        public bool IsContainedByRoot()
        {
            var item = this;
            while (item.Parent != null)
            {
                item = item.Parent;
            }
            return item is RootHtmlControl;
        }

        public void Add(HtmlControlBase control)
        {
            Add(control, null);
        }

        /// <summary>
        /// 子コントロールを container 要素の中に追加する。ロード済みならすぐにロードする
        /// </summary>
        public void Add(HtmlControlBase control, HtmlElement container)
        {
            // Parent and container are set before the child is listed, so GetContainerElementId
            // can resolve them when the child loads at the end of this method.
            control.Parent = this;
            control._containerElement = container;
            // ページからの呼び出しとディスパッチャーの処理が別スレッドで同時に追加・削除することがある
            lock (Controls)
            {
                Controls.Add(control);
            }
            // A child that already has a context keeps it; otherwise it takes the parent's before
            // OnAdded runs.
            if (control.CascadeDataContextEnabled && control.DataContext == null && DataContext != null)
            {
                control.DataContext = DataContext;
            }
            OnAdded(control);
            if (IsLoaded)
            {
                control.Load();
            }
        }

        protected virtual void OnAdded(HtmlControlBase control)
        {
        }

        public void Remove(HtmlControlBase control)
        {
            lock (Controls)
            {
                // A control that is not a child here is ignored, so a second Remove of the same
                // child does nothing.
                if (!Controls.Contains(control))
                {
                    return;
                }
                Controls.Remove(control);
            }
            foreach (var item in _namedControls.Where(p => p.Value == control).ToList())
            {
                _namedControls.Remove(item.Key);
            }
            if (control.IsLoaded)
            {
                // The page element named by the child's Id is removed once for the whole subtree.
                // Unload then only unbinds and unregisters, children first.
                BindManager.Instance.ScriptInvoker.Invoke(ConstStrings.RemoveElement, control.Id);
                control.Unload();
            }
            control.Parent = null;
        }

        public void Clear()
        {
            // Iterates a copy because Remove changes Controls.
            foreach (var control in Controls.ToList())
            {
                Remove(control);
            }
        }

        private void Load()
        {
            // Steps run in a fixed order: the template is parsed and sent into the container, and
            // the control is registered and bound. Only then does OnLoaded mark it loaded and load
            // its children, so they are added after this control's markup has been sent.
            OnLoading();
            var source = ReadSource();
            var html = new HtmlParser().Parse(source, this, HtmlElementDictionary);
            BindManager.Instance.ScriptInvoker.Invoke(ConstStrings.AddElement, GetContainerElementId(), html);
            BindManager.Instance.Add(this);
            Bind();
            OnLoaded();
        }

        private void Unload()
        {
            // Children are unloaded before this control, so the deepest bindings are released
            // first.
            foreach (var control in Controls.Where(p => p.IsLoaded).ToList())
            {
                control.Unload();
            }
            Unbind();
            BindManager.Instance.Remove(this);
            IsLoaded = false;
            OnUnloaded();
        }

        private string GetContainerElementId()
        {
            if (_containerElement != null)
            {
                return _containerElement.GlobalId;
            }
            // Without an explicit container element, Parent must be set, and the id is the
            // parent's Id followed by its DefaultContainerId.
            return Parent.Id + Parent.DefaultContainerId;
        }

        private string ReadSource()
        {
            var stream = GetType().Assembly.GetManifestResourceStream(SourcePath);
            if (stream == null)
            {
                // A missing resource stops Load before anything reaches the page or BindManager.
                throw new FileNotFoundException("template resource not found", SourcePath);
            }
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private void Bind()
        {
            var source = DataContext as StructuralObjectBase;
            // Only StructuralObjectBase contexts are bound; null or any other value leaves the
            // control unbound. An existing BindingId prevents a second binding.
            if (source == null || BindingId != null)
            {
                return;
            }
            // The resolver is created for this control and the source's runtime type, then handed
            // to BindManager with BindTargetElementId.
            var resolver = JsonResolverFactory.Create(this, source.GetType());
            BindingId = BindManager.Instance.Bind(source, BindTargetElementId, resolver);
        }

        private void Unbind()
        {
            if (BindingId == null)
            {
                return;
            }
            BindManager.Instance.UnbindByControl(BindingId);
            BindingId = null;
        }

        public virtual void OnLoading()
        {
            if (Loading != null)
            {
                Loading(this, new EventArgs());
            }
        }

        /// <summary>
        /// Web側に追加された時。まだロードされていない子コントロールをロードしてから Loaded を発生させる
        /// </summary>
        public void OnLoaded()
        {
            // IsLoaded is set before the children load and before Loaded fires, so a control added
            // from a Loaded handler loads at once.
            IsLoaded = true;
            foreach (var control in Controls.Where(p => !p.IsLoaded).ToList())
            {
                control.Load();
            }
            if (Loaded != null)
            {
                Loaded(this, new EventArgs());
            }
        }

        public virtual void OnUnloaded()
        {
            if (Unloaded != null)
            {
                Unloaded(this, new EventArgs());
            }
        }

        /// <summary>
        /// Web側のこのコントロールのオブジェクト({Id})のメソッドを呼び出す
        /// </summary>
        public void Invoke(string method, params object[] args)
        {
            // Example: on control c7_, Invoke("changeVisible", "", "x") calls the script function
            // "c7_.changeVisible" with the two remaining arguments.
            BindManager.Instance.ScriptInvoker.Invoke(Id + "." + method, args);
        }

        public Task<T> Invoke<T>(string method, params object[] args)
        {
            return BindManager.Instance.ScriptInvoker.Invoke<T>(Id + "." + method, args);
        }

        public void Focus()
        {
            FocusManager.SetFocusedControl(this);
        }

        public void DelayedFocus(int milliseconds)
        {
            // After the delay, Focus runs through TaskContext.RunOnContext rather than directly on
            // the continuation's thread.
            Task.Delay(milliseconds).ContinueWith(p => TaskContext.RunOnContext(Focus));
        }

        internal void OnGotFocus()
        {
        }

        internal void OnLostFocus()
        {
            if (LostFocus != null)
            {
                LostFocus(this, new EventArgs());
            }
        }

        #endregion Method
    }
}
