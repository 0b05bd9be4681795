/*
 * Minimal web client with settable headers. It downloads a URL as a string or uploads a string or
 * stream and returns the response text.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Service
{
    public interface IWebClient
    {
        Dictionary<string, string> Headers { get; set; }

        Task<string> DownloadTaskAsync(string url);

        /// <summary>
        /// When value is omitted, the literal string "none" is sent.
        /// </summary>
        Task<string> UploadTaskAsync(string url, string value = "none");

        Task<string> UploadTaskAsync(string url, Stream stream);
    }
}
