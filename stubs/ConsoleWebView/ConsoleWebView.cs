// Stand-in for the phone's WebView (a renderer, not rebuilt here): a console IWebView.
// It prints every script the program sends, one a line, and turns every line typed on its
// input into the call the page would make: BindManager.Instance.Call(target, args...).
// The page work that the program awaits and that no person answers is played here:
// the IndexedDB of IndexDbClientView (getValue / setValue / clear), from a store of its own.
// It also keeps what it printed (Scripts, Errors), so that a test can run the program on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesAndroid;
using QuestNotesClientHtml.View;

namespace ConsoleWebView
{
    public class ConsoleWebView : IWebView
    {
        private static readonly Regex _argumentRegex = new Regex("\"((?:[^\"\\\\]|\\\\.)*)\"|(\\S+)");

        /// <summary>
        /// the script of a control's method: (function(){return c5_.method(args);})(); or, awaited,
        /// (function(){var result = c5_.method(args); return PhoneGapSharp.setTaskResult('7',result);})();
        /// </summary>
        private static readonly Regex _controlScriptRegex = new Regex(
            @"^\(function\(\)\{(?:return|var result =) (\w+)\.(\w+)\((.*?)\);(?: return PhoneGapSharp\.setTaskResult\('(\w+)',result\);)?\}\)\(\);$");

        /// <summary>
        /// one argument of a script: 'text', PhoneGapSharp.parseOrDefault('json'), or a number, true, false, null
        /// </summary>
        private static readonly Regex _scriptArgumentRegex = new Regex(
            @"PhoneGapSharp\.parseOrDefault\('((?:[^'\\]|\\.)*)'\)|'((?:[^'\\]|\\.)*)'|([^,]+)");

        private readonly object _outputLocker = new object();

        /// <summary>
        /// set when the program awaits a page task that a person answers (typed as SetTaskResult)
        /// </summary>
        private readonly ManualResetEventSlim _personTaskAsked = new ManualResetEventSlim();

        private readonly List<Task> _waitingCalls = new List<Task>();

        /// <summary>
        /// the page's IndexedDB
        /// </summary>
        private readonly Dictionary<string, string> _database = new Dictionary<string, string>();

        public RootHtmlControl RootControl { get; set; }

        /// <summary>
        /// where the scripts are printed (standard output by default)
        /// </summary>
        public TextWriter Output { get; set; } = Console.Out;

        public List<string> Scripts { get; } = new List<string>();

        public List<Exception> Errors { get; } = new List<Exception>();

        public HubConnectionPage Hub { get; private set; }

        public ConsoleWebView()
        {
            Hub = new HubConnectionPage(this);
        }

        public void Navigate(string path)
        {
            Print("navigate " + path);
        }

        public void Invoke(string script)
        {
            Print(script);
            var match = _controlScriptRegex.Match(script);
            if (match.Success)
            {
                var control = Find(RootControl, match.Groups[1].Value);
                var args = _scriptArgumentRegex.Matches(match.Groups[3].Value).Cast<Match>().Select(ReadArgument).ToArray();
                var taskId = match.Groups[4].Success ? match.Groups[4].Value : null;
                if (control is IndexDbClientView)
                {
                    PlayDatabase(match.Groups[2].Value, args, taskId);
                }
                else if (control is SignalRClientView)
                {
                    Hub.Play(match.Groups[1].Value, match.Groups[2].Value, args, taskId);
                }
                else if (taskId != null)
                {
                    _personTaskAsked.Set();
                }
            }
            else if (script.Contains("PhoneGapSharp.setTaskResult("))
            {
                _personTaskAsked.Set();
            }
        }

        private static HtmlControlBase Find(HtmlControlBase control, string id)
        {
            if (control == null || control.Id == id)
            {
                return control;
            }
            return control.Controls.ToList().Select(p => Find(p, id)).FirstOrDefault(p => p != null);
        }

        private static string ReadArgument(Match match)
        {
            if (match.Groups[1].Success)
            {
                return Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1");
            }
            if (match.Groups[2].Success)
            {
                return Regex.Replace(match.Groups[2].Value, @"\\(.)", "$1");
            }
            var value = match.Groups[3].Value.Trim();
            return value == "null" ? null : value;
        }

        private void PlayDatabase(string method, string[] args, string taskId)
        {
            string value = null;
            lock (_database)
            {
                switch (method)
                {
                    case "getValue":
                        _database.TryGetValue(args[0], out value);
                        break;
                    case "setValue":
                        _database[args[0]] = args[1];
                        break;
                    case "clear":
                        _database.Clear();
                        break;
                }
            }
            if (taskId != null)
            {
                SetTaskResult(taskId, value == null ? null : "|" + value);
            }
        }

        /// <summary>
        /// the page's answer to an awaited script, made the way the page makes it (a string with its leading '|')
        /// </summary>
        public void SetTaskResult(string taskId, string value)
        {
            var result = JsonConvert.SerializeObject(new Dictionary<string, string> { { "taskId", taskId }, { "value", value } });
            Task.Run(() => BindManager.Instance.Call("SetTaskResult", "|" + result));
        }

        public void OnLoaded()
        {
            App.OnPageLoaded();
        }

        public void OnUnhandledException(Exception e)
        {
            lock (_outputLocker)
            {
                Errors.Add(e);
                (Output == Console.Out ? Console.Error : Output).WriteLine(e);
            }
        }

        private void Print(string line)
        {
            lock (_outputLocker)
            {
                lock (Scripts)
                {
                    Scripts.Add(line);
                }
                Output.WriteLine(line);
            }
        }

        /// <summary>
        /// "target arg1 arg2 ..." (an argument with spaces in double quotes) to the page's call
        /// </summary>
        public virtual void Call(string line)
        {
            var words = _argumentRegex.Matches(line).Cast<Match>()
                .Select(p => p.Groups[1].Success ? Regex.Unescape(p.Groups[1].Value) : p.Groups[2].Value)
                .ToArray();
            if (words.Length == 0)
            {
                return;
            }
            // the call ends, or waits for a task that the next lines answer; an answer waits in turn for the calls
            // that waited for it to end or to ask again
            _personTaskAsked.Reset();
            var call = BindManager.Instance.Call(words[0], words.Skip(1).ToArray());
            _waitingCalls.RemoveAll(p => p.IsCompleted);
            var calls = words[0] == "SetTaskResult" ? Task.WhenAll(_waitingCalls.Concat(new[] { call })) : call;
            WaitHandle.WaitAny(new[] { ((IAsyncResult)calls).AsyncWaitHandle, _personTaskAsked.WaitHandle });
            _waitingCalls.Add(call);
        }

        public static void Main(string[] args)
        {
            var webView = new ConsoleWebView();
            App.Start(webView);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                webView.Call(line);
            }
        }
    }
}
