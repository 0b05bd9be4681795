// Stand-in for the phone's WebView (a renderer, not rebuilt here): a console IWebView.
// It prints every script the program sends, one a line, and turns every line typed on its
// input into the call the page would make: BindManager.Instance.Call(target, args...).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesAndroid;

namespace ConsoleWebView
{
    public class ConsoleWebView : IWebView
    {
        private static readonly Regex _argumentRegex = new Regex("\"((?:[^\"\\\\]|\\\\.)*)\"|(\\S+)");

        private readonly object _outputLocker = new object();

        public RootHtmlControl RootControl { get; set; }

        public void Navigate(string path)
        {
            Print("navigate " + path);
        }

        public void Invoke(string script)
        {
            Print(script);
        }

        public void OnLoaded()
        {
            App.OnPageLoaded();
        }

        public void OnUnhandledException(Exception e)
        {
            lock (_outputLocker)
            {
                Console.Error.WriteLine(e);
            }
        }

        private void Print(string line)
        {
            lock (_outputLocker)
            {
                Console.WriteLine(line);
            }
        }

        /// <summary>
        /// "target arg1 arg2 ..." (an argument with spaces in double quotes) to the page's call
        /// </summary>
        public void Call(string line)
        {
            var words = _argumentRegex.Matches(line).Cast<Match>()
                .Select(p => p.Groups[1].Success ? Regex.Unescape(p.Groups[1].Value) : p.Groups[2].Value)
                .ToArray();
            if (words.Length == 0)
            {
                return;
            }
            BindManager.Instance.Call(words[0], words.Skip(1).ToArray()).Wait();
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
