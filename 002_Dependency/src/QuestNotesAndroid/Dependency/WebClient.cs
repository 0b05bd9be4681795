/*
 * Sends HTTP GET and POST requests through one HttpClient and returns each response body as a
 * string. Before each request, SetHeader copies the Headers dictionary into the client's default
 * headers. These defaults are shared, so overlapping calls on one instance use whatever headers
 * were set last. Every URL first passes through GetServerUrl.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using QuestNotesCommon.Model.Service;
using System.Threading.Tasks;
using System.Net.Http;

#pragma warning disable 1998

namespace QuestNotesAndroid.Dependency
{
    public class WebClient : IWebClient
    {
        private HttpClient _client;

        public WebClient()
        {
            _client = new HttpClient();
            // Starts empty so a request made before any headers are assigned sends none.
            Headers = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Headers { get; set; }

        public Task<string> DownloadTaskAsync(string url)
        {
            SetHeader();
            // GetStringAsync faults the task on a non-success status code.
            return _client.GetStringAsync(GetServerUrl(url));
        }

        /// <summary>
        /// 設定 QUESTNOTES_SERVER (サーバーのベースURL) があれば、URLのパスとクエリをそのサーバーに向けます
        /// </summary>
        private static string GetServerUrl(string url)
        {
            var server = System.Environment.GetEnvironmentVariable("QUESTNOTES_SERVER");
            return string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + new System.Uri(url).PathAndQuery;
        }

        private void SetHeader()
        {
            // Clearing first keeps headers removed from the dictionary out of later requests.
            _client.DefaultRequestHeaders.Clear();
            foreach (var item in Headers)
            {
                _client.DefaultRequestHeaders.Add(item.Key, item.Value);
            }
        }

        public Task<string> UploadTaskAsync(string url, string value = "none")
        {
            SetHeader();
            StringContent content = new StringContent(value);
            try
            {
                // The status code is not checked, so error response bodies come back as ordinary
                // results. A failed post makes t.Result throw, which faults the returned task.
                return _client.PostAsync(GetServerUrl(url), content).ContinueWith(t => t.Result.Content.ReadAsStringAsync()).Unwrap();

            }
            catch (System.Exception ex)
            {
                // Synchronous throws, such as a bad URL, are returned as a faulted task instead of
                // escaping the call.
                TaskCompletionSource<string> taskCompletion = new TaskCompletionSource<string>();
                taskCompletion.SetException(ex);
                return taskCompletion.Task;
            }
        }

        public Task<string> UploadTaskAsync(string url, Stream stream)
        {
            SetHeader();
            StreamContent content = new StreamContent(stream);
            try
            {
                // Same flow as the string overload, with the stream read as the request body.
                return _client.PostAsync(GetServerUrl(url), content).ContinueWith(t => t.Result.Content.ReadAsStringAsync()).Unwrap();

            }
            catch (System.Exception ex)
            {
                TaskCompletionSource<string> taskCompletion = new TaskCompletionSource<string>();
                taskCompletion.SetException(ex);
                return taskCompletion.Task;
            }
        }
    }
}
