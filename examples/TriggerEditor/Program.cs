// An example of the trigger editor (issue 22): the program starts on the console web view, the way the README's
// run does; once the page has loaded its assets, the trigger editor opens for one timing, and the trigger that it
// hands back through Edited is printed. Cancel prints nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuestNotesAndroid;
using QuestNotesClientHtml.View.Main.Editor;
using QuestNotesClientHtml.View.Main.Editor.Trigger;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace TriggerEditor
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var reads = new PageReadCounter(Console.Out);
            Console.SetOut(reads);
            var webView = new ConsoleWebView.ConsoleWebView();
            App.Start(webView);
            // the editor views, found by the trigger they edit
            ConsumerContainer.Initialize(new[] { typeof(UserDataManager).Assembly, typeof(EditorViewBase).Assembly });
            // the editor edits for the character that is logged in
            UserDataManager.Character = new Character { CharacterBase = new CharacterBase { Name = "editor" } };
            webView.RootControl.Loaded += (s, e) => Open();

            // each line typed is the page's call; a call that reads an input's value from the page waits for the
            // page's answer (a SetTaskResult line), so it must not keep the lines after it from being read
            var calls = new List<Task>();
            var answers = 0;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var text = line;
                answers += text.StartsWith("SetTaskResult") ? 1 : 0;
                calls.Add(Task.Run(() => webView.Call(text)));
                // the next line waits until every call has ended, but for those that wait for an answer
                SpinWait.SpinUntil(() => calls.Count(p => !p.IsCompleted) <= Math.Max(0, reads.Count - answers));
            }
        }

        /// <summary>
        /// the trigger editor for the trigger of a target selection
        /// </summary>
        private static void Open()
        {
            var window = new WindowView<TriggerEdtiWindowView>();
            window.WindowContent.EditableTimingType = EditableTimingType.Target;
            window.WindowContent.Edited += (s, e) => Console.WriteLine("Edited {0}: {1}", e.Value.GetType().Name, e.Value);
            window.Show();
        }
    }

    /// <summary>
    /// the console's output, counting the scripts that read an element's value from the page ($('#id').val()):
    /// the person answers each with a SetTaskResult line while the call that reads it waits
    /// </summary>
    public class PageReadCounter : TextWriter
    {
        private readonly TextWriter _output;

        private int _count;

        public PageReadCounter(TextWriter output)
        {
            _output = output;
        }

        public int Count
        {
            get { return _count; }
        }

        public override Encoding Encoding
        {
            get { return _output.Encoding; }
        }

        public override void WriteLine(string value)
        {
            _output.WriteLine(value);
            if (value != null && value.StartsWith("(function(){var result = $("))
            {
                Interlocked.Increment(ref _count);
            }
        }
    }
}
