using System;
using System.IO;
using System.Linq;
using System.Threading;
using QuestNotesAndroid;
using Xunit;

// The tests share the program's static state (BindManager, UserDataManager): they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The program as its start joins it (App.Start), on the console web view (the renderer stand-in) that prints nothing.
    /// </summary>
    public static class ClientHost
    {
        public static ConsoleWebView.ConsoleWebView Start()
        {
            var page = new ConsoleWebView.ConsoleWebView { Output = TextWriter.Null };
            App.Start(page);
            return page;
        }

        /// <summary>
        /// Waits until a script the program sent holds every text given, and returns it.
        /// </summary>
        public static string WaitForScript(this ConsoleWebView.ConsoleWebView page, params string[] texts)
        {
            for (var i = 0; i < 100; i++)
            {
                string script;
                lock (page.Scripts)
                {
                    script = page.Scripts.LastOrDefault(p => texts.All(p.Contains));
                }
                if (script != null)
                {
                    return script;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no script holds " + string.Join(", ", texts) + "\n" + string.Join("\n", page.Scripts) + string.Join("\n", page.Errors));
        }
    }
}
