// Part of the console web view (stand-in for the phone's WebView): the page's hub connection of
// SignalRClientView (open / invoke / close), to be played against stubs/GameServer.
// The page's script was lost, so the hub's path and the name of the method the hub pushes with are chosen here:
// the hub is at "hub" under the service URL, and it pushes each message to "ReceiveMessage" (the text of a
// TypedJsonObject), which goes on to the view's OnReceivedMessage. With QUESTNOTES_SERVER set, the connection goes to
// that base URL, keeping the service URL's path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PhoneGapSharpCore;

namespace ConsoleWebView
{
    public class HubConnectionPage
    {
        public const string HubPath = "hub";

        public const string ReceiveMessageMethod = "ReceiveMessage";

        private readonly ConsoleWebView _webView;

        /// <summary>
        /// the open connection of each SignalRClientView, by control id
        /// </summary>
        private readonly Dictionary<string, HubConnection> _connections = new Dictionary<string, HubConnection>();

        /// <summary>
        /// the calls on their way to the hub: a close lets them arrive first, as the page's own connection sends what it was given
        /// </summary>
        private readonly List<Task> _invokes = new List<Task>();

        public HubConnectionPage(ConsoleWebView webView)
        {
            _webView = webView;
        }

        /// <summary>
        /// a script of SignalRClientView: method open(url), invoke(method, args) or close, and the task to answer (or null)
        /// </summary>
        public void Play(string controlId, string method, string[] args, string taskId)
        {
            switch (method)
            {
                case "open":
                    Open(controlId, args[0], taskId);
                    break;
                case "invoke":
                    Invoke(controlId, args[0], args[1], taskId);
                    break;
                case "close":
                    Close(controlId);
                    break;
            }
        }

        private void Open(string controlId, string url, string taskId)
        {
            var server = Environment.GetEnvironmentVariable("QUESTNOTES_SERVER");
            if (!string.IsNullOrEmpty(server))
            {
                url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
            }
            var connection = new HubConnectionBuilder().WithUrl(new Uri(new Uri(url), HubPath)).Build();
            connection.On<string>(ReceiveMessageMethod, message => BindManager.Instance.Call(controlId + ".OnReceivedMessage", "|" + message));
            connection.Closed += exception =>
            {
                lock (_connections)
                {
                    if (!_connections.Remove(controlId))
                    {
                        return Task.CompletedTask;
                    }
                }
                return BindManager.Instance.Call(controlId + ".OnDisconnected");
            };
            lock (_connections)
            {
                _connections[controlId] = connection;
            }
            connection.StartAsync().ContinueWith(p =>
            {
                if (p.Exception != null)
                {
                    OnError(controlId, p.Exception);
                }
                Answer(taskId, null);
            });
        }

        /// <summary>
        /// calls a hub method with the JSON array of its arguments; the result goes back as the page's script would
        /// hand it: a string with its leading '|', anything else as JSON
        /// </summary>
        private void Invoke(string controlId, string method, string argsJson, string taskId)
        {
            HubConnection connection;
            lock (_connections)
            {
                _connections.TryGetValue(controlId, out connection);
            }
            if (connection == null)
            {
                OnError(controlId, new InvalidOperationException("not connected: " + method));
                Answer(taskId, null);
                return;
            }
            var args = JsonDocument.Parse(argsJson ?? "[]").RootElement.EnumerateArray().Select(p => (object)p.Clone()).ToArray();
            var invoke = connection.InvokeCoreAsync(method, typeof(JsonElement), args);
            lock (_invokes)
            {
                _invokes.RemoveAll(p => p.IsCompleted);
                _invokes.Add(invoke);
            }
            invoke.ContinueWith(p =>
            {
                if (p.Exception != null)
                {
                    OnError(controlId, p.Exception);
                    Answer(taskId, null);
                    return;
                }
                var result = p.Result as JsonElement?;
                if (result == null || result.Value.ValueKind == JsonValueKind.Null)
                {
                    Answer(taskId, null);
                }
                else if (result.Value.ValueKind == JsonValueKind.String)
                {
                    Answer(taskId, "|" + result.Value.GetString());
                }
                else
                {
                    Answer(taskId, result.Value.GetRawText());
                }
            });
        }

        private void Close(string controlId)
        {
            HubConnection connection;
            lock (_connections)
            {
                if (!_connections.TryGetValue(controlId, out connection))
                {
                    return;
                }
                _connections.Remove(controlId);
            }
            lock (_invokes)
            {
                Task.WhenAll(_invokes).ContinueWith(p => connection.DisposeAsync());
            }
        }

        /// <summary>
        /// the page goes away: every connection closes
        /// </summary>
        public void CloseAll()
        {
            lock (_connections)
            {
                foreach (var connection in _connections.Values)
                {
                    connection.DisposeAsync();
                }
                _connections.Clear();
            }
        }

        private void Answer(string taskId, string value)
        {
            if (taskId != null)
            {
                _webView.SetTaskResult(taskId, value);
            }
        }

        private void OnError(string controlId, Exception exception)
        {
            _webView.OnUnhandledException(exception);
            BindManager.Instance.Call(controlId + ".OnError", "|" + exception.GetBaseException().Message);
        }
    }
}
