/*
 * Tests the PhoneGapSharpCore binding layer against a recording web view instead of a real page:
 * scripts sent to the page are captured as strings, and page events are simulated by calling
 * BindManager with the names the page would use. The constructor wires the recorder into
 * BindManager, runs task-context actions inline, loads this assembly's controls and replays the
 * page-load and asset-load calls, so each test starts with a loaded root control. Tests then add
 * GreetingView instances, optionally bound to a Person, and assert on the last matching script, on
 * raised handlers, on completed tasks or on recorded exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Json;
using QuestNotesAndroid;
using Xunit;

namespace QuestNotes.Tests.Framework
{
    /// <summary>
    /// Has no members; the tests rely on its rendered HTML carrying elements named ok and name and
    /// the colour #abc.
    /// </summary>
    public class GreetingView : HtmlControlBase
    {
    }

    public class Person : StructuralObjectBase
    {
        private string _name;

        /// <summary>
        /// Marked bindable so that a view bound to a Person sends Name to the page, as the two-way
        /// binding test checks.
        /// </summary>
        [Bindable]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // Raising the change after storing the value is what makes a propertyChanged
                // script with the new name reach the page.
                RaisePropertyChanged(Capitalize.With(nameof(Name)));
            }
        }
    }

    /// <summary>
    /// A web view that records what the program sends to the page.
    /// </summary>
    public class RecordingWebView : IWebView
    {
        /// <summary>
        /// Both lists are public so tests can read them, and access is locked so a script or
        /// exception recorded from another thread cannot interleave with a read.
        /// </summary>
        public List<string> Scripts = new List<string>();

        public List<Exception> Exceptions = new List<Exception>();

        public RootHtmlControl RootControl { get; set; }

        /// <summary>
        /// Navigation does nothing here; the fixture drives page load by calling OnLoaded through
        /// BindManager instead.
        /// </summary>
        public void Navigate(string path)
        {
        }

        public void Invoke(string script)
        {
            lock (Scripts)
            {
                Scripts.Add(script);
            }
        }

        public void OnLoaded()
        {
            App.OnPageLoaded();
        }

        /// <summary>
        /// Exceptions are recorded rather than rethrown, so a test can assert on them after its
        /// call returns.
        /// </summary>
        public void OnUnhandledException(Exception e)
        {
            lock (Exceptions)
            {
                Exceptions.Add(e);
            }
        }

        /// <summary>
        /// Returns the most recent recorded script containing the text, or null when none does;
        /// tests search for an element id or a function name to pick one script out of many.
        /// </summary>
        public string Last(string text)
        {
            lock (Scripts)
            {
                return Scripts.LastOrDefault(p => p.Contains(text));
            }
        }
    }

    /// <summary>
    /// Tests in this collection do not run in parallel with each other, which matters because each
    /// one sets the shared BindManager.Instance.
    /// </summary>
    [Collection("Framework")]
    public class FrameworkTests
    {
        private readonly RecordingWebView _webView = new RecordingWebView();

        public FrameworkTests()
        {
            // the framework alone (App.Start goes on to the client's login view)
            BindManager.Instance.WebView = _webView;
            // Running context actions inline keeps every callback on the test thread, so results
            // are visible as soon as Call returns.
            TaskContext.RunOnContext = action => action();
            // Loads the control types of this test assembly, where GreetingView and Person are
            // declared.
            BindManager.Instance.Load(new[] { typeof(GreetingView).Assembly });
            // Replays the page's load calls in order: loading first, then the asset-loaded
            // callback.
            Call("OnLoaded", "800", "1280");
            Call("OnAssetLoaded");
        }

        private void Call(string target, params string[] args)
        {
            // Blocks until the call has been handled, so tests can assert right after it.
            BindManager.Instance.Call(target, args).Wait();
        }

        private GreetingView AddView(Person person = null)
        {
            // DataContext is set before the view is added, so the HTML and binding sent on Add
            // already use it.
            var view = new GreetingView { DataContext = person };
            _webView.RootControl.Add(view);
            return view;
        }

        [Fact]
        public void PageLoadSendsAssetsAndAddedViewSendsItsHtmlWithUniqueIds()
        {
            // The asset script sent at load is expected to call OnAssetLoaded back; quotes inside
            // sent scripts are backslash-escaped, hence the escaped search strings.
            Assert.Contains("PhoneGapSharp.call(\\\"OnAssetLoaded\\\")", _webView.Last("PhoneGapSharp.addElement('container','<script>"));
            Assert.True(_webView.RootControl.IsLoaded);

            var first = AddView();
            var second = AddView();

            // Each view gets its own id, which is prefixed onto the template's element ids so two
            // copies on one page cannot clash.
            Assert.NotEqual(first.Id, second.Id);
            foreach (var view in new[] { first, second })
            {
                var html = _webView.Last("id=\\\"" + view.Id + "ok\\\"");
                Assert.StartsWith("(function(){return PhoneGapSharp.addElement('container',", html);
                Assert.Contains("id=\\\"" + view.Id + "name\\\"", html);
                // a colour is no id: only the template's own ids get the view's
                Assert.Contains("color:#abc", html);
                // The CSS selector for the ok element carries the view's id too.
                Assert.Contains("#" + view.Id + "ok", html);
                Assert.True(view.IsLoaded);
            }
        }

        [Fact]
        public void PageClickAndCheckBoxChangeReachTheElementsHandlers()
        {
            var view = AddView();
            var clicked = 0;
            var changed = 0;
            view.FindElement("ok").Clicked += (s, e) => clicked++;
            view.FindElement<PhoneGapSharpCore.Document.Elements.CheckBoxCollection>("name").SelectedValuesChanged += (s, e) => changed++;
            // Removing and re-adding the view after attaching handlers sends its HTML again; the
            // assertions below search that later script.
            _webView.RootControl.Remove(view);
            _webView.RootControl.Add(view);

            var html = _webView.Last("id=\\\"" + view.Id + "ok\\\"");
            Assert.Contains(view.Id + ".on(\\\"ok\\\",\\\"click\\\",\\\"OnClicked\\\");", html);
            Assert.Contains(view.Id + ".on(\\\"name\\\",\\\"change\\\",\\\"OnSelectedValueChanged\\\");", html);
            // Page events are addressed as view id, element name and handler method, joined by
            // dots.
            Call(view.Id + ".ok.OnClicked");
            Call(view.Id + ".name.OnSelectedValueChanged");

            Assert.Equal(1, clicked);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void SerialContinueWithRunsTheNextFunctionOnlyOnceTheTaskOfTheOneBeforeHasEnded()
        {
            // The task has already run, so the first continuation starts at once; its result is a
            // task left pending until first is set.
            var task = Task.Run(() => { });
            var first = new TaskCompletionSource<bool>();
            var started = new List<string>();
            task.SerialContinueWith(() => { lock (started) started.Add("first"); return first.Task; });
            Assert.True(SpinWait.SpinUntil(() => { lock (started) return started.Count == 1; }, 5000));

            task.SerialContinueWith(() => { lock (started) started.Add("second"); });

            // The second function must not start while the first one's task is still pending; half
            // a second without it is taken as proof.
            Assert.False(SpinWait.SpinUntil(() => { lock (started) return started.Count == 2; }, 500));
            first.SetResult(true);
            Assert.True(SpinWait.SpinUntil(() => { lock (started) return started.Count == 2; }, 5000));
        }

        [Fact]
        public void BoundPropertyChangesTravelBothWays()
        {
            var person = new Person { Name = "Ann" };
            var view = AddView(person);
            // The initial Name is sent in the bind script because the view was added with the
            // person already set.
            Assert.Contains("\\\"Name\\\":\\\"Ann\\\"", _webView.Last("PhoneGapSharp.Binder.bind"));

            person.Name = "Alice";
            Assert.Equal("(function(){return PhoneGapSharp.Binder.propertyChanged('bind" + view.Id + ".Name','Alice');})();",
                _webView.Last("Binder.propertyChanged"));

            // Simulates the page reporting an edit to the bound property, addressed as bind plus
            // the view id and property name.
            Call("OnPropertyChanged", "|{\"propertyName\":\"bind" + view.Id + ".Name\",\"value\":\"|Bob\"}");
            Assert.Equal("Bob", person.Name);
        }

        [Fact]
        public void InvokeCompletesWhenThePageSetsTheTaskResult()
        {
            var view = AddView();
            var task = view.Invoke<int>("getValue", "key");

            var script = _webView.Last(view.Id + ".getValue('key');");
            // The page is expected to answer through setTaskResult with this numeric id, which
            // links the reply to the pending task.
            var taskId = new Regex("setTaskResult\\('(\\d+)'").Match(script).Groups[1].Value;
            Assert.False(task.IsCompleted);

            Call("SetTaskResult", "|{\"taskId\":\"" + taskId + "\",\"value\":\"42\"}");
            Assert.True(task.Wait(5000));
            // The value sent as text comes back as the int that Invoke<int> asked for.
            Assert.Equal(42, task.Result);
        }

        [Fact]
        public void CallOfAMethodThatIsNotScriptCallableIsReportedAsNotFound()
        {
            var view = AddView();

            // Clear is reported through OnUnhandledException instead of being thrown from Call, so
            // exactly one exception is recorded.
            Call(view.Id + ".Clear");

            var exception = Assert.IsType<MethodNotFoundException>(_webView.Exceptions.Single());
            Assert.Equal(typeof(GreetingView).FullName + ".Clear", exception.Message);
        }

        [Fact]
        public void ParentDataContextReachesTheChildrenThatInheritItButNotOneWithItsOwn()
        {
            var parent = new GreetingView();
            var inheriting = new GreetingView();
            var own = new GreetingView { DataContext = new Person { Name = "own" } };
            // Children are added before the parent gets its DataContext, so this checks that a
            // later change still reaches them.
            parent.Add(inheriting);
            parent.Add(own);

            var person = new Person { Name = "Ann" };
            parent.DataContext = person;

            Assert.Same(person, inheriting.DataContext);
            // The child with its own DataContext keeps it.
            Assert.Equal("own", ((Person)own.DataContext).Name);
        }
    }
}
