using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using QuestNotesAndroid;
using Xunit;

// The tests share the program's static state (BindManager, UserDataManager): they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The program as its start joins it (App.Start), on the console web view (the renderer stand-in) that prints nothing,
    /// against stubs/GameServer run on a loopback port for the whole test run (the setting QUESTNOTES_SERVER points at it).
    /// </summary>
    public static class ClientHost
    {
        private static readonly Lazy<string> _server = new Lazy<string>(StartServer);

        public static string ServerUrl => _server.Value;

        public static ConsoleWebView.ConsoleWebView Start()
        {
            Environment.SetEnvironmentVariable("QUESTNOTES_SERVER", ServerUrl);
            // the program's storage (the stored user) in a folder of this build's own, not shared with test runs beside it
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(AppContext.BaseDirectory, "data"));
            var page = new ConsoleWebView.ConsoleWebView { Output = TextWriter.Null };
            App.Start(page);
            return page;
        }

        private static string StartServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var server = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
                "../../../../../stubs/GameServer/bin", configuration, "net10.0/GameServer.dll"));
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" --urls {url}") { RedirectStandardOutput = true });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
            using (var client = new HttpClient())
            {
                for (var i = 0; i < 100; i++)
                {
                    try
                    {
                        client.GetStringAsync(url + "/maintenance.txt").Wait();
                        return url;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            throw new TimeoutException("the game server did not start: " + server);
        }

        /// <summary>
        /// The id of the (last) control whose template holds the element given: c12_ for id=\"c12_divStart\"
        /// </summary>
        public static string ControlId(this ConsoleWebView.ConsoleWebView page, string elementId)
        {
            var script = page.WaitForScript("_" + elementId + "\\\"");
            return Regex.Matches(script, "id=\\\\\"(c\\d+_)" + elementId + "\\\\\"").Cast<Match>().Last().Groups[1].Value;
        }

        /// <summary>
        /// Answers, the way a person types it, the last page task whose script holds the text given
        /// </summary>
        public static void AnswerTask(this ConsoleWebView.ConsoleWebView page, string text, string value)
        {
            var script = page.WaitForScript(text, "PhoneGapSharp.setTaskResult(");
            var taskId = Regex.Match(script, "setTaskResult\\('(\\w+)'").Groups[1].Value;
            page.Call("SetTaskResult \"|{\\\"taskId\\\":\\\"" + taskId + "\\\",\\\"value\\\":\\\"" + value + "\\\"}\"");
        }

        /// <summary>
        /// Waits until a script the program sent holds every text given, and returns it.
        /// </summary>
        public static string WaitForScript(this ConsoleWebView.ConsoleWebView page, params string[] texts)
        {
            for (var i = 0; i < 200; i++)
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
