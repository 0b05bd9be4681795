/*
 * Routes calls from the web view into C# objects through one shared instance, and keeps two-way
 * bindings between StructuralObjectBase sources and their script-side copies. Call resolves a
 * dotted target against the registered controls or this manager, then dispatches it through
 * ScriptCallableContainer. Bind serializes a source, records a ScriptBindableObject and hooks
 * PropertyChanged once per source. After that, item_PropertyChanged pushes C# changes to script,
 * and OnPropertyChanged writes script edits back by reflection; _ignorePropertyChangedPath stops a
 * written-back value from echoing. WebView must be set before Load, because Load assigns its
 * RootControl.
 */
using Newtonsoft.Json.Linq;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Extend;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PhoneGapSharpCore
{
    public class BindManager
    {
        public static BindManager Instance { get { return _instance; } }

        public IWebView WebView { get; set; }

        public ScriptCallableContainer ScriptCallableContainer { get; set; }

        public ScriptInvoker ScriptInvoker { get; set; }

        /// <summary>
        /// Holds the bindings created by Bind; several can share one Source. The set also serves as
        /// the lock around binding lookups and changes.
        /// </summary>
        public HashSet<ScriptBindableObject> BindableObjestList { get; set; }

        public AssetLoader AssetLoader { get; set; }

        static BindManager _instance = new BindManager();

        /// <summary>
        /// Holds keys of the form bindId.path that come from script edits. Each key suppresses
        /// exactly one later change notification for that path.
        /// </summary>
        private HashSet<string> _ignorePropertyChangedPath;

        private HashSet<HtmlControlBase> _controlist;

        private BindManager()
        {
            this.BindableObjestList = new HashSet<ScriptBindableObject>();
            this.ScriptCallableContainer = new ScriptCallableContainer();
            this.ScriptInvoker = new ScriptInvoker();
            this.AssetLoader = new AssetLoader();
            _controlist = new HashSet<HtmlControlBase>();
            _ignorePropertyChangedPath = new HashSet<string>();
        }

        public void Add(HtmlControlBase control)
        {
            lock (_controlist)
                _controlist.Add(control);
        }

        /// <summary>
        /// Maps the script's literal strings to C# meaning. "undefined" drops the argument entirely
        /// and shifts later ones left, and "null" becomes null. For ("1", "undefined", "null") the
        /// result is ("1", null).
        /// </summary>
        private IEnumerable<string> ConvertValue(params string[] values)
        {
            foreach (var value in values)
            {
                if (value == "undefined")
                    continue;

                if (value == "null")
                {
                    yield return null;
                    continue;
                }
                yield return value;
            }
        }

        /// <summary>
        /// Web側でパンドされたPropertyをC#で更新する。
        /// targetMethodName にはsetXXXのような変数をセットするメソッド名、もしくは、
        /// InputElement1.setXXXなどのフォーマット指定できる。
        /// </summary>
        /// <param name="targetMethodName"></param>
        public Task Call(string targetMethodName, params string[] values)
        {
            return TaskUtility.Run(() =>
            {
                 CallMethod(targetMethodName, ConvertValue(values).ToArray());
            });
        }

        private void CallMethod(string targetMethodName, params string[] values)
        {
            object target = null;
            string methodName = null;

            // "ctl.set" calls set on the control whose Id is ctl, and "ctl.el.set" calls set on
            // element el found inside that control. A name with no dot is called on this manager.
            // Any other part count uses the second part as the method name.
            if (targetMethodName.Contains("."))
            {
                var paths = targetMethodName.Split('.');
                HtmlControlBase control;
                lock (_controlist)
                {
                    control = _controlist.Where(p => p.Id == paths[0]).FirstOrDefault();
                }
                if (control == null)
                    return;
                if (paths.Length == 3)
                {
                    target = control.FindElement(paths[1]);
                    methodName = paths[2];
                }
                else
                {
                    target = control;
                    methodName = paths[1];
                }
            }
            else
            {
                target = this;
                methodName = targetMethodName;
            }

            this.ScriptCallableContainer.Invoke(target, methodName, values);

        }

        /// <summary>
        /// Script passes height before width, because the three-parameter caller maps args[0] to
        /// the first parameter. Screen is updated before WebView.OnLoaded runs.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<BindManager, double, double>))]
        public void OnLoaded(double height, double width)
        {
            Screen.Width = width;
            Screen.Height = height;
            WebView.OnLoaded();
        }

        [ScriptCallable(typeof(ScriptCaller<BindManager, double, double>))]
        public void OnResize(double height, double width)
        {
            Screen.Width = width;
            Screen.Height = height;
        }

        [ScriptCallable(typeof(ScriptCaller<BindManager>))]
        public void OnAssetLoaded()
        {
            // Tells the root control that Load created that the script side has reported its
            // assets loaded.
            WebView.RootControl.OnLoaded();
        }

        [ScriptCallable(typeof(ScriptCaller<BindManager, string>))]
        public void Log(string message)
        {
        }

        /// <summary>
        /// NativeMethodの実行結果を受け取る
        /// </summary>
        /// <param name="value"></param>
        [ScriptCallable(typeof(ScriptCaller<BindManager, string>))]
        public void SetTaskResult(string value)
        {
            this.ScriptInvoker.SetTaskResult(value);
        }

        /// <summary>
        /// WebView側でプロパティがアップデートされた時
        /// 更新する（双方向バインド）
        /// </summary>
        /// <param name="value"></param>
        [ScriptCallable(typeof(ScriptCaller<BindManager, string>))]
        public void OnPropertyChanged(string value)
        {
            // The payload is JSON with propertyName and value, e.g.
            // {"propertyName":"bind5.Name","value":"Ann"}. A name with no dot has no bind id
            // prefix and is ignored.
            var obj = JObject.Parse(value);
            string propertyPath = obj["propertyName"].ToString();
            if (!propertyPath.Contains("."))
                return;

            string objvalue = obj["value"].ToString();
            SetPropertyValue(propertyPath, objvalue);

        }

        /// <summary>
        /// Returns the new bind id, or null when the resolver binds no paths or a binding with the
        /// same id already exists. The id is "bind" plus elementId, so an empty elementId gives
        /// "bind".
        /// </summary>
        public string Bind(StructuralObjectBase item, string elementId, JsonResolver resolver)
        {
            if (resolver.BindPath.Count == 0)
                return null;

            var scriptObject = new ScriptBindableObject();
            scriptObject.BindId = "bind" + elementId;
            scriptObject.Source = item;
            scriptObject.Resolver = resolver;

            lock (BindableObjestList)
            {
                if (BindableObjestList.Where(p => p.BindId == scriptObject.BindId).Any())
                {
                    return null;
                }
            }

            var json = ScriptUtility.Serialize(item, resolver);
            // Wraps the serialized source in a one-member object keyed by the bind id, e.g.
            // {"bind7": {...}}, before encoding.
            var encodedJson = ScriptUtility.Encode(string.Format(@"{{\""{0}\"":{1}}}", scriptObject.BindId, json), false);

            item.BindProperties(new HashSet<object>());

            lock (BindableObjestList)
            {
                // PropertyChanged is hooked only for a source's first binding. The handler loops
                // over every binding of that source, so each change is handled once per binding,
                // not once per subscription.
                if (!BindableObjestList.Where(p => p.Source == item).Any())
                {
                    item.PropertyChanged += item_PropertyChanged;
                }
                BindableObjestList.Add(scriptObject);
            }
            encodedJson = string.Format("{0}('{1}')", "PhoneGapSharp.parseOrDefault", encodedJson);
            var jsonString = new JsonString { Value = encodedJson };
            if (string.IsNullOrEmpty(elementId))
            {
                this.ScriptInvoker.Invoke("PhoneGapSharp.Binder.bind", jsonString);
            }
            else
            {
                this.ScriptInvoker.Invoke("PhoneGapSharp.Binder.bind", jsonString, elementId);
            }
            return scriptObject.BindId;
        }

        /// <summary>
        /// Does nothing unless both the binding and a control with that BindingId exist. Otherwise
        /// it removes the binding and detaches the control on the script side. The handler is
        /// unhooked, and script told to drop the binding, only when no other binding uses the same
        /// source.
        /// </summary>
        public void UnbindByControl(string bindId)
        {
            lock (BindableObjestList)
            {
                var scriptObject = BindableObjestList.Where(p => p.BindId == bindId).FirstOrDefault();
                if (scriptObject == null)
                    return;

                HtmlControlBase control = null;
                lock (_controlist)
                {
                    control = _controlist.Where(p => p.BindingId == bindId).FirstOrDefault();
                }
                if (control == null)
                    return;

                this.ScriptInvoker.Invoke("PhoneGapSharp.Binder.unbindByControl", control.Id, bindId);

                BindableObjestList.Remove(scriptObject);

                if (!BindableObjestList.Where(p => p.Source == scriptObject.Source).Any())
                {
                    scriptObject.Source.PropertyChanged -= item_PropertyChanged;
                    this.ScriptInvoker.Invoke("PhoneGapSharp.Binder.unbind", bindId);
                }
            }
        }

        private ScriptBindableObject FindByBindId(string bindId)
        {
            lock (BindableObjestList)
                return BindableObjestList.Where(p => p.BindId == bindId).FirstOrDefault();
        }

        public void Remove(HtmlControlBase control)
        {
            // Takes the locks in the same order UnbindByControl does: bindings, then controls.
            // Taking them again from this thread, through FindByBindId and UnbindByControl, is
            // allowed because Monitor locks are re-entrant.
            lock (BindableObjestList)
            lock (_controlist)
            {
                var bindId = control.BindingId;
                var scriptObject = this.FindByBindId(bindId);
                if (scriptObject != null)
                {
                    // The binding is torn down only when no registered control has the binding's
                    // source as its DataContext.
                    if (!_controlist.Any(p => p.DataContext == scriptObject.Source))
                    {
                        UnbindByControl(bindId);
                    }
                }
                if (_controlist.Contains(control))
                    _controlist.Remove(control);
            }
        }

        /// <summary>
        /// Runs in this order: a fresh RootHtmlControl, then the callable method table, then the
        /// assets.
        /// </summary>
        public void Load(IEnumerable<Assembly> assemblies)
        {
            WebView.RootControl = new RootHtmlControl();
            this.ScriptCallableContainer.Load(assemblies);
            this.AssetLoader.Load(assemblies);
        }

        public void Clear()
        {
            // Unhooks the handler once per binding, then forgets all bindings without taking the
            // binding lock. Registered controls are left in place.
            foreach (var item in BindableObjestList)
            {
                item.Source.PropertyChanged -= item_PropertyChanged;
            }
            BindableObjestList.Clear();
        }

        /// <summary>
        /// Cuts the path at the first "@", then one greedy match removes everything from the first
        /// "[" to the last "]". "Items[2].Name@add" becomes "Items.Name", and "A[1].B[2].C" becomes
        /// "A.C".
        /// </summary>
        private string TrimCollectionActionPath(string path)
        {
            if (path.Contains("@"))
            {
                path = path.Remove(path.IndexOf("@"));
            }
            return new Regex(@"\[.*\]").Replace(path, "");
        }

        private IEnumerable<ScriptBindableObject> GetBindable(StructuralObjectBase source)
        {
            lock (BindableObjestList)
                return BindableObjestList.Where(p => p.Source == source).ToList();
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var valuedPropertyChanged = e as ValuedPropertyChangedEventArgs;
            var item = sender as StructuralObjectBase;
            foreach (var bind in GetBindable(item))
            {
                if (bind.Resolver != null)
                {
                    var bindPropertyName = TrimCollectionActionPath(e.PropertyName);
                    if (!bind.Resolver.BindPath.Contains(bindPropertyName))
                        continue;

                }
                var key = bind.BindId + "." + e.PropertyName;
                // Script keys use dots for indexes: bind id "bind5" with "Items[2].Name" gives
                // "bind5.Items.2.Name". This is the same shape SetPropertyValue receives from
                // script, so ignore entries match.
                key = key.Replace("[", ".").Replace("]", ""); ;
                if (_ignorePropertyChangedPath.Contains(key))
                {
                    _ignorePropertyChangedPath.Remove(key);
                    continue;
                }

                var jdata = ScriptUtility.GetInvokedArgumentString(valuedPropertyChanged.Value, bind.Resolver);
                var json = new JsonString { Value = jdata };
                //Web側のPropertyChangedイベントを上げる
                this.ScriptInvoker.Invoke("PhoneGapSharp.Binder.propertyChanged", key, json);
            }
        }

        private void SetPropertyValue(string propertyName, string value)
        {
            // The path is marked before the write so the PropertyChanged the write raises is not
            // echoed back. The mark is added even when the bind id is unknown.
            _ignorePropertyChangedPath.Add(propertyName);
            var bindId = GetBindId(propertyName);
            var scriptObject = FindByBindId(bindId);
            if (scriptObject != null)
            {
                // Walks the path after the bind id. For "bind5.Items.2.Name" it reads Items, then
                // takes element 2 of that IList because "2" is not a property, and finally sets
                // Name to the value converted to Name's type.
                var paths = propertyName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Skip(1);
                object target = scriptObject.Source;
                foreach (var path in paths.Take(paths.Count() - 1))
                {
                    var property = target.GetType().GetProperty(path);
                    if (property != null)
                        target = property.GetValue(target);
                    else
                        target = (target as System.Collections.IList)[int.Parse(path)];
                }
                var lastPath = paths.LastOrDefault();
                var info = target.GetType().GetProperty(lastPath);
                info.SetValue(target, ScriptCaller.ConvertValue(value, info.PropertyType));
            }
        }

        private string GetBindId(string propertyPath)
        {
            var index = propertyPath.IndexOf(".");
            // Returns the text before the first dot. The only caller, through OnPropertyChanged,
            // passes paths that contain a dot.
            return propertyPath.Remove(index);
        }
    }
}
