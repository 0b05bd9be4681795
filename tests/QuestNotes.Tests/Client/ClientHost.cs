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
using QuestNotesCommon.Manager;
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
        /// <summary>
        /// The server is started once, on first use, and shared by every test in the run.
        /// </summary>
        private static readonly Lazy<string> _server = new Lazy<string>(StartServer);

        public static string ServerUrl => _server.Value;

        private static ConsoleWebView.ConsoleWebView _page;

        /// <summary>
        /// Starts the program anew: the page of the last test closes its hub connection and leaves the main screen
        /// </summary>
        public static ConsoleWebView.ConsoleWebView Start()
        {
            // Set before App.Start, which reads the server address on every start.
            Environment.SetEnvironmentVariable("QUESTNOTES_SERVER", ServerUrl);
            // the program's storage (the stored user) in a folder of this build's own, not shared with test runs beside it
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(AppContext.BaseDirectory, "data"));
            // Only the previous test's page is torn down; the first Start has none.
            if (_page != null)
            {
                _page.Hub.CloseAll();
                UserDataManager.AIWorker?.StopDefault();
                // the last program's work on its way (a hub message, a saved setting) ends: its page prints nothing more
                var quiet = Stopwatch.StartNew();
                // Polls every 300 ms until the script count stays the same across one pause, for
                // at most 10 s. The count starts at -1, so there is always at least one pause.
                for (var count = -1; count != _page.Scripts.Count && quiet.ElapsedMilliseconds < 10000; Thread.Sleep(300))
                {
                    count = _page.Scripts.Count;
                }
                // the last page's views unload (its main screen stops following the character and the board navigator)
                _page.RootControl.Clear();
                _page = null;
            }
            // Static state is cleared before Iniitalize, so the new run doesn't pick up the last
            // run's view or character.
            UserDataManager.MainView = null;
            UserDataManager.Character = null;
            // a new run of the program: its managers (the board navigator, the scene, …) are new
            UserDataManager.Iniitalize();
            // Scripts are still recorded in Scripts; only the printed output is discarded.
            var page = new ConsoleWebView.ConsoleWebView { Output = TextWriter.Null };
            // At most 5 tries: on the fifth the filter is false and the storage exception
            // propagates.
            for (var tries = 1; ; tries++)
            {
                try
                {
                    App.Start(page);
                    return _page = page;
                }
                catch (System.IO.IsolatedStorage.IsolatedStorageException) when (tries < 5)
                {
                    // the phone's storage file (the config) is still held a moment by the last program's run
                    GC.Collect();
                    // Pending finalizers run before the retry, so the last run's storage objects
                    // can release the file.
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// The page loads its assets, and the login view shows, bound to its view model. Returns the view's id.
        /// </summary>
        public static string ShowLoginView(this ConsoleWebView.ConsoleWebView page)
        {
            // The page reports being loaded at an 800×1280 size, then that its assets are loaded.
            page.Call("OnLoaded 800 1280");
            page.Call("OnAssetLoaded");
            var login = page.ControlId("divStart");
            page.WaitForScript("PhoneGapSharp.Binder.bind", "bind" + login);
            return login;
        }

        /// <summary>
        /// A new player on the console as the README runs it: the one-tap start, a character made in the first slot
        /// (named as given, with the basic skill of the place given raised), logged in, and on the home point's board.
        /// Returns the board view's control id.
        /// </summary>
        public static string EnterBoardAsNewPlayer(this ConsoleWebView.ConsoleWebView page, string name, int? basicSkill = null)
        {
            // Without the stored id and password, the one-tap start makes a new user instead of
            // logging in the stored one.
            UserDataManager.StorageManager.Delete("userId");
            UserDataManager.StorageManager.Delete("password");
            page.Call(page.ShowLoginView() + ".divStart.OnClicked");
            var term = page.ControlId("buttonOKWithAccept");
            page.Call(term + ".checkbox.OnChecked");
            // The program reads the terms checkbox through a page task, answered here as checked.
            page.AnswerTask("checkbox').prop('checked')", "true");
            page.Call(term + ".buttonOKWithAccept.OnClicked");
            var select = page.ControlId("characterSlot1Div");
            // The first slot's key, the one ending "@0", taken from the bound Characters list.
            var slot = Regex.Match(page.WaitForScript("Characters", "@0\\\""), "\"(\\w+@0)\\\\\"").Groups[1].Value;
            page.Call(select + ".Select \"|" + slot + "\"");
            page.Call(select + ".buttonOK.OnClicked");
            page.SetBound(page.ControlId("inputName"), "Character.CharacterBase.Name", "|" + name);
            var create = page.ControlId("buttonOK", "次へ");
            page.Call(create + ".buttonOK.OnClicked");
            // Each press of 次へ moves the character creation on by one step.
            page.Call(create + ".buttonOK.OnClicked");
            var classes = page.ControlId("radiosClass");
            page.WaitForScript("PhoneGapSharp.Binder", "bind" + classes, "IsChecked");
            // The first class is chosen.
            page.SetBound(classes, "Classes.0.IsChecked", "true");
            page.Call(create + ".buttonOK.OnClicked");
            if (basicSkill != null)
            {
                var skills = page.ControlId("buttonReset");
                page.WaitForScript("bind" + skills, "幸運"); // the basic skills loaded, up to the last
                page.Call(skills + ".LevelUpAt " + basicSkill);
            }
            page.Call(create + ".buttonOK.OnClicked");
            page.Call(create + ".buttonOK.OnClicked");
            page.CloseDialog("キャラクターを作成してもよろしいですか？", "buttonCancel");
            page.CloseDialog("新規キャラクター[" + name + "]を作成しますか？", "buttonOK");
            page.CloseDialog("新規キャラクターを登録しました。", "buttonCancel");
            page.WaitForScript("Characters", name);
            // After creation, the same slot is chosen again to log in with the new character.
            page.Call(select + ".Select \"|" + slot + "\"");
            page.Call(select + ".buttonOK.OnClicked");
            return Regex.Match(page.WaitForScript(".initBoard("), "return (c\\d+_)\\.initBoard").Groups[1].Value;
        }

        /// <summary>
        /// The page's two-way binding: a bound member changed on the page (a string value with its leading '|')
        /// </summary>
        public static void SetBound(this ConsoleWebView.ConsoleWebView page, string controlId, string path, string value)
        {
            // A JSON object inside a quoted command argument, so its quotes are escaped twice.
            page.Call("OnPropertyChanged \"|{\\\"propertyName\\\":\\\"bind" + controlId + "." + path
                + "\\\",\\\"value\\\":\\\"" + value + "\\\"}\"");
        }

        /// <summary>
        /// Presses a button of the dialog that shows the message given
        /// </summary>
        public static void CloseDialog(this ConsoleWebView.ConsoleWebView page, string message, string button)
        {
            page.WaitForScript("_contentText').html('" + message);
            page.Call(page.ControlId("contentText") + "." + button + ".OnClicked");
        }

        /// <summary>
        /// Another player: the console program run as a second device (its own data folder, XDG_DATA_HOME), on the same
        /// server, driven by the lines typed to it
        /// </summary>
        public class SecondClient : ConsoleWebView.ConsoleWebView, IDisposable
        {
            private readonly Process _process;

            public SecondClient()
            {
                // The console web view stub run under dotnet, with its input and both outputs
                // redirected.
                var info = new ProcessStartInfo("dotnet", $"\"{GetStubPath("ConsoleWebView")}\"")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                };
                info.Environment["QUESTNOTES_SERVER"] = ServerUrl;
                // A new empty data folder, so this client stores no user shared with the main
                // program.
                info.Environment["XDG_DATA_HOME"] = Directory.CreateTempSubdirectory().FullName;
                _process = Process.Start(info);
                // Handlers run on pool threads and get null Data when the stream ends; both are
                // handled by the lock and the null check.
                _process.OutputDataReceived += (s, e) => { lock (Scripts) { if (e.Data != null) Scripts.Add(e.Data); } };
                _process.ErrorDataReceived += (s, e) => { lock (Errors) { if (e.Data != null) Errors.Add(new Exception(e.Data)); } };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            public override void Call(string line)
            {
                _process.StandardInput.WriteLine(line);
                Thread.Sleep(200);
            }

            public void Dispose()
            {
                _process.Kill();
            }
        }

        private static string GetStubPath(string name)
        {
            // The stub built in this build's configuration: from bin/Debug/net10.0, five levels up
            // is the repository root, giving stubs/<name>/bin/Debug/net10.0/<name>.dll.
            return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs", name, "bin",
                new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0", name + ".dll"));
        }

        private static string StartServer()
        {
            // Port 0 lets the system pick a free port. The listener is stopped again so the server
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = GetStubPath("GameServer");
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" --urls {url}") { RedirectStandardOutput = true });
            // what the server prints is read, so that it never waits on a full pipe
            process.BeginOutputReadLine();
            // The server is killed when the test process exits.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
            using (var client = new HttpClient())
            {
                // Up to 100 tries, 100 ms apart (about 10 s), until the server answers. A refused
                // connection or an error status ends in an AggregateException from Wait.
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
            // Reached only when no try within the time got an answer.
            throw new TimeoutException("the game server did not start: " + server);
        }

        /// <summary>
        /// The id of the (last) control whose template holds the element given: c12_ for id=\"c12_divStart\"
        /// </summary>
        public static string ControlId(this ConsoleWebView.ConsoleWebView page, string elementId, params string[] texts)
        {
            // The element id must be followed by the escaped quote, so "divStart" never matches a
            // longer id beginning with it.
            var script = page.WaitForScript(texts.Concat(new[] { "_" + elementId + "\\\"" }).ToArray());
            // The last match is the newest control with that element.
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
            // 600 tries 50 ms apart: about 30 s.
            for (var i = 0; i < 600; i++)
            {
                string script;
                lock (page.Scripts)
                {
                    // The newest script that holds every text.
                    script = page.Scripts.LastOrDefault(p => texts.All(p.Contains));
                }
                if (script != null)
                {
                    return script;
                }
                Thread.Sleep(50);
            }
            // The timeout lists every script and error seen, so a failure shows what the page
            // printed instead.
            throw new TimeoutException("no script holds " + string.Join(", ", texts) + "\n" + string.Join("\n", page.Scripts) + string.Join("\n", page.Errors));
        }
    }
}
